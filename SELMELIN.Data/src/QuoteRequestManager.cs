/*
 * Saves, reads and changes the status of quote requests and their item rows through one shared
 * Entity Framework context, scoping most lookups to the logged-in user's company. A save goes
 * header first. SaveRequestHeader inserts or updates the quote_request row, picks its folder from
 * the status, and may start approvals. The id it returns then keys the item rows that
 * SaveRequestDetails writes. Reads rebuild the header with its dates and times converted and
 * formatted as text, and the items with their cost rendered as text. Errors are caught inside the
 * methods and turned into return values such as 0, -1, false or null instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Utilities;
using System.Data.Entity.Infrastructure;


using System.Data.SqlClient;
using Dapper;
using System.Data;
using SELMELIN.POCOs;
using SELMELIN.Data.Entity;

namespace SELMELIN.Data
{
   public partial class QuoteRequestManager
    {
        private ApplicationDbContext db { get; set; }
        private PersonManager ProfileManager { get; set; }
        private CompanyManager CompanyManager {get;set;}

        /// <summary>
        /// Both helper managers are built on the same context, so any changes they track are
        /// written by the same SaveChanges calls made here.
        /// </summary>
        public QuoteRequestManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
            ProfileManager = new PersonManager(db);
            CompanyManager = new CompanyManager(db); 
        }


        public int  SaveRequest(QuoteRequestInfo Request)
        {

            try
            {
                // The header total is recomputed from the items on every save, whatever the caller
                // sent. For example, items (qty 2, cost "5") and (qty 3, cost "1.5") give 10 + 4.5
                // = 14.5, which is stored as a string. A cost string that Convert.ToDecimal cannot
                // parse throws, and the catch returns 0.
                Request.Header.target_cost_total = Convert.ToString(Request.Items.Sum(x => x.qty * Convert.ToDecimal(x.target_cost)));
                
                   // The header is written and committed first because its id keys the item rows.
                   // If the item save fails, the method returns 0 rather than the header id.
                   int id = SaveRequestHeader(Request.Header);
                      if (!SaveRequestDetails(Request.Items, id))
                      {
                          return 0;
                      }
                return id;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:QuoteRequest", "");
                return 0;
            }
}




        /// <summary>
        /// Returns the saved quote id, or 0 when anything throws. It also writes that id, and
        /// possibly a changed status, back into the QuoteRequest it was given.
        /// </summary>
        public int SaveRequestHeader(QuoteRequest QuoteRequest)
        {

            try
            {
                // An empty string is replaced with "0" because Convert.ToInt32 on an empty string
                // throws, which would make the whole save return 0.
                if (QuoteRequest.deliverycostin.Length == 0)
                {
                    QuoteRequest.deliverycostin = "0";
                }
                
                var CompanyID = CurrentProfile.LoginUser.company;
                // Matching on both quote id and company means an id belonging to another company
                // finds nothing, and a new row is prepared instead.
                var quote_request = db.quote_request.Where(o => o.quote_id == QuoteRequest.quote_id && o.company_id == CompanyID).FirstOrDefault();

                if (quote_request == null)
                {
                    // A new row starts with quote_id 0 and gets its create fields stamped once. A
                    // row that already exists keeps its create fields and is only updated below
                    // through change tracking.
                    quote_request = new SELMELIN.Data.EntityModels.quote_request();
                    quote_request.quote_id = 0;
                    quote_request.company_id = CurrentProfile.LoginUser.company;
                    quote_request.create_date = DateTime.Now;
                    quote_request.create_time = DateTime.Now.TimeOfDay;
                    quote_request.create_user = CurrentProfile.LoginUser.username;
                }
                

                quote_request.target_cost_total = Convert.ToDecimal(QuoteRequest.target_cost_total);
                quote_request.quote_descr = QuoteRequest.quote_descr;
                quote_request.company_id = CurrentProfile.LoginUser.company;
                quote_request.last_time = DateTime.Now.TimeOfDay;
                quote_request.last_update = DateTime.Now;
                quote_request.last_user = CurrentProfile.LoginUser.username;
                quote_request.comments = QuoteRequest.comments ?? "";
                quote_request.status = QuoteRequest.status;
                quote_request.deliverycostin = Convert.ToInt32(QuoteRequest.deliverycostin);
                quote_request.delivery_id = Convert.ToInt32(QuoteRequest.delivery_id);
                quote_request.currency_id = 100;
                quote_request.ui_source = QuoteRequest.ui_source;
                quote_request.extra_rules = QuoteRequest.extrarules.List2CommaString();
                quote_request.datefrom = QuoteRequest.datefrom.String2Date();
                quote_request.dateto = QuoteRequest.dateto.String2Date();
                quote_request.timefrom = QuoteRequest.timefrom.String2Time();
                quote_request.timeto = QuoteRequest.timeto.String2Time();
                quote_request.delivery_date = QuoteRequest.delivery_date.String2Date();

                // The branch order matters. Folder 500 is checked before status and forces status
                // to 0, whatever status was sent. Otherwise status 1 maps to folder 1, status 3 to
                // folder 2, and status 10 to folder 10. Any other status leaves the folder as it
                // was.
                if (QuoteRequest.folder == 500)
                {
                    quote_request.folder = 500;
                    quote_request.status = 0;
                }else if (QuoteRequest.status == 1) 
                {
                    quote_request.folder = 1;
                }else if (QuoteRequest.status == 3) {
                    quote_request.folder = 2;
                    if (!ExpenseChartExists(CurrentProfile.LoginUser.company))
                    {
                        // Setting status to 4 on both the incoming object and the entity means the
                        // approval step below is skipped and the caller sees the changed status.
                        // This happens when ExpenseChartExists returns false for the company.
                        QuoteRequest.status = 4;
                        quote_request.status = 4; 
                    }
                    
                }else if (QuoteRequest.status == 10)                
                    {
                    quote_request.folder = 10;
                }
                // Only a new row (quote_id still 0) is added to the set. An existing row is
                // already tracked, so SaveChanges updates it.
                if (quote_request.quote_id == 0)
                {
                    db.quote_request.Add(quote_request);
                }
             
                
                db.SaveChanges();
                // After SaveChanges, the entity holds the key the database assigned. Copying it
                // back gives setApprovals and the caller the real id.
                QuoteRequest.quote_id = quote_request.quote_id;
                // Approvals start only when status 3 survived the branch above, meaning it was not
                // turned into 4 and not overridden by folder 500.
                if (quote_request.status == 3)
                {
                    var approvalsManager = new ApprovalsManager(db);
                    approvalsManager.setApprovals(QuoteRequest, CurrentProfile.LoginUser);

                }
                return quote_request.quote_id;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:SaveRequestHeader", "");
                return 0;
            }
        }


        /// <summary>
        /// Returns false when the quote is not found in the current company or when anything
        /// throws. Otherwise all items are added and saved with a single SaveChanges call.
        /// </summary>
        public bool SaveRequestDetails(List<QuoteRequestItem> QuoteRequestItems, int Quote_id)
        {
            try

                
            {
                var dateFormat = "dd/MM/yyyy".convertDateFormat_ClnToSrv();
                var decMark = ".";
                var CompanyID = CurrentProfile.LoginUser.company;

                // This ownership check runs before the delete_requestitem call, so that function
                // is never run for a quote outside the user's company.
                if (!db.quote_request.Any(q => q.quote_id == Quote_id && q.company_id == CompanyID))
                {
                    return false;
                }

                // ExecuteSqlCommand runs at once as its own command, before any of the new item
                // entities are added or saved.
                db.Database.ExecuteSqlCommand(" SELECT delete_requestitem({0}); ", Quote_id);


                foreach (QuoteRequestItem o in QuoteRequestItems)
                {
                    SELMELIN.Data.EntityModels.quote_request_item quote_request_item = new SELMELIN.Data.EntityModels.quote_request_item();
                    quote_request_item = new SELMELIN.Data.EntityModels.quote_request_item();
                    quote_request_item.product_id = o.product_id;
                    quote_request_item.product_descr = o.product_descr;
                    quote_request_item.category_id = Convert.ToInt32(o.category_id);
                    quote_request_item.category_descr = o.category_descr;
                    quote_request_item.uom_id = Convert.ToInt32(o.uom_id);
                    // The quantity is stored as a decimal, matching the value the header total
                    // above used.
                    quote_request_item.qty = o.qty;
                    quote_request_item.quote_id = Quote_id;
                    // The cost text is parsed with "." passed as the decimal mark, whatever the
                    // culture. This is the same mark that getRequestItems uses to render it back.
                    quote_request_item.target_cost = o.target_cost.parseDecimal(decMark);
                    quote_request_item.comments = o.comments;
                    quote_request_item.uom_descr = o.uom_descr ?? "";
                    quote_request_item.create_date = DateTime.Now;
                    quote_request_item.create_time = DateTime.Now.TimeOfDay;
                    quote_request_item.create_user = CurrentProfile.LoginUser.username;
                    quote_request_item.last_date = DateTime.Now;
                    quote_request_item.last_time = DateTime.Now.TimeOfDay;
                    quote_request_item.last_user = CurrentProfile.LoginUser.username;
                    quote_request_item.source_id = Convert.ToInt32(o.source_id);


                    db.quote_request_item.Add(quote_request_item);

                }


                db.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:SaveRequestDetails", "");
                return false;
            }
        }




        /// <summary>
        /// Uses the current profile's login user. getRequest takes the user explicitly so callers
        /// such as submitRequest can pass their own.
        /// </summary>
        public QuoteRequest GetRequestHeader(int Quote_id)
        {
            return getRequest(Quote_id, CurrentProfile.LoginUser);
        }

        public QuoteRequest getRequest(int Quote_id, LoginInfo LoginUser)
        {
            try
            {
                var CompanyID = LoginUser.company;
                var PersonID = LoginUser.person_id;
                var dateFormat = "dd/MM/yyyy".convertDateFormat_ClnToSrv();
                var time = "1430";
                
                
                
                
                   // If several rows match, the newest one by create_date and then create_time is
                   // used. If none match, mainQuery is null, the first property access throws, and
                   // the catch logs the error and returns null.
                   var mainQuery = db.quote_request.Where(c => c.company_id == CompanyID && c.quote_id == Quote_id)
                                              .OrderByDescending(c => c.create_date)
                                              .ThenByDescending(c => c.create_time)
                                              .Select(c => new
                                              {
                                                  c.company_id,
                                                  c.last_update,
                                                  c.last_user,
                                                  c.status,
                                                  c.folder,
                                                  c.quote_id,
                                                  c.datefrom,
                                                  c.dateto,
                                                  c.timefrom,
                                                  c.timeto,
                                                  c.currency_id,
                                                  c.quote_descr,
                                                  c.delivery_date,
                                                  c.delivery_id,
                                                  c.deliverycostin,
                                                  c.comments,
                                                  c.extra_rules,
                                                  c.target_cost_total,
                                                  c.ui_source
                                              }).FirstOrDefault();
                    
                // The header is filled in stages. Dates and times are set only after they are
                // converted to the user's view below.
                var Header = new QuoteRequest
                {
                    company_id = mainQuery.company_id,
                    status = mainQuery.status,
                    folder = mainQuery.folder,
                };

                var startDate = mainQuery.datefrom;
                var endDate = mainQuery.dateto;

                var timeFrom = mainQuery.timefrom;
                var timeTo =  mainQuery.timeto;


                var deliveryDate = mainQuery.delivery_date;
                var deliveryTime = mainQuery.delivery_date.TimeOfDay;



                // Both calls adjust the date and its time-of-day in place through ref, using the
                // same time value. The results feed both the formatted strings and the duration
                // figures computed next.
                WebFunctions.TimeConvert_ServerToUser(time, ref startDate, ref timeFrom);
                WebFunctions.TimeConvert_ServerToUser(time, ref endDate, ref timeTo);

                Header.dateto = endDate.formatDate(dateFormat);
                Header.datefrom = startDate.formatDate(dateFormat);
                Header.timefrom = timeFrom.renderTime();
                Header.timeto = timeTo.renderTime();
                Header.delivery_date = deliveryDate.formatDate(dateFormat);

                // The end moment is rebuilt from the end date's day, the converted end time's
                // hours and minutes, and the end date's seconds. Any milliseconds are dropped.
                DateTime endDateAndTime = new DateTime(endDate.Year, endDate.Month, endDate.Day,timeTo.Hours, timeTo.Minutes, endDate.Second);
                var timeElapsedFromNow = endDateAndTime - DateTime.Now;
                var durationBetweenStartToEndDate = endDate - startDate; 


                // TimeSpan.Days truncates toward zero. An end 2 days 5 hours away gives "2", 23
                // hours away gives "0", and an end already passed gives zero or a negative number.
                Header.timeLeftToEndDate = timeElapsedFromNow.Days.ToString();
                // The count includes both ends. Start and end on the same day give "1", and an end
                // three days after the start gives "4".
                Header.totalStartEndDuration = (durationBetweenStartToEndDate.Days + 1).ToString();

                Header.currency_id = mainQuery.currency_id;
                // The integer is turned back into text, the form SaveRequestHeader parses with
                // Convert.ToInt32 when the header is saved again.
                Header.deliverycostin = mainQuery.deliverycostin.ToString();
                Header.comments = mainQuery.comments;
                Header.extrarules = mainQuery.extra_rules.convertCommaSepStrToCodeList();
                Header.delivery_id = mainQuery.delivery_id;
                Header.quote_id = mainQuery.quote_id;
                Header.quote_descr = mainQuery.quote_descr;
                Header.ui_source = mainQuery.ui_source;


                return Header;
            }catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:GetRequestHeader", "");
                return null;
            }
        }


 
        public List<QuoteRequestItem> GetRequestDetails(int Quote_id)
        {
            return getRequestItems(Quote_id, CurrentProfile.LoginUser);
        }

        /// <summary>
        /// Returns an empty list when the quote is not in the user's company, but null when an
        /// exception is caught. Callers can therefore tell "not found" apart from "failed".
        /// </summary>
        public List<QuoteRequestItem> getRequestItems(int Quote_id, LoginInfo LoginUser)
        {
            try
            {
              
                var CompanyID = LoginUser.company;
                var PersonID = LoginUser.person_id;
                var dateFormat = "dd/MM/yyyy".convertDateFormat_ClnToSrv();
                var decMark = ".";

                if (!db.quote_request.Any(q => q.quote_id == Quote_id && q.company_id == CompanyID))
                {
                    return new List<QuoteRequestItem>();
                }
                
                // The first ToList runs the SQL query with only the listed columns. renderDecimal
                // then runs in memory, because LINQ to Entities cannot translate such methods into
                // SQL.
                var mainQuery = db.quote_request_item.Where(o => o.quote_id == Quote_id)
                                    .Select(o => new
                                    {
                                        o.product_id,
                                        o.product_descr,
                                        o.category_id,
                                        o.category_descr,
                                        o.source_id,
                                        o.uom_id,
                                        o.qty,
                                        o.target_cost,
                                        o.request_item_id,
                                        o.quote_id
                                    }
                                    ).ToList()
                        .Select(o => new QuoteRequestItem
                        {
                            product_id = o.product_id,
                            product_descr = o.product_descr,
                            category_id = o.category_id,
                            category_descr = o.category_descr,
                            source_id = o.source_id,
                            uom_id = o.uom_id,
                            qty = o.qty,
                            target_cost = o.target_cost.renderDecimal(decMark),
                            request_item_id = o.request_item_id,
                            quote_id = o.quote_id
                        }).ToList();
                return mainQuery;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:GetRequestDetails", "");
                return null;
            }
        }
        /// <summary>
        /// Returns -1 as soon as any approval response exists for the quote, and then changes
        /// nothing. Otherwise it sets status 1 and folder 1, returning the id on success or 0 when
        /// the request is not found in the user's company.
        /// </summary>
        public int setQuoteRequestDraft(int RequestID, LoginInfo LoginUser)
        {
            try
            {
                var numOfCount = db.quote_request_approval_responses.Where(a => a.quote_id == RequestID).Count();
                if (numOfCount > 0)
                {
                    return -1;
                }

                return setRequestStatus(RequestID, 1, 1, LoginUser);
            }
            catch (Exception ex)
            {
                // The exception is kept only in a local variable and is not logged. The caller
                // just sees 0.
                var excMsg = ex.Message;
                return 0;
            }
        }


        /// <summary>
        /// Sets status and folder to 50. The person-values function runs only when the status
        /// update reports success, and it receives the company id rather than the request id.
        /// </summary>
        public int cancelQuoteRequest(int RequestID, LoginInfo LoginUser)
        {
            
            int results = 0; 
            
            try
            {
                results = setRequestStatus(RequestID, 50, 50, LoginUser);
                if (results>0)
                {
                    var deletePersonValues = db.Database.ExecuteSqlCommand(" SELECT update_person_request_values_cancel({0}); ", LoginUser.company);
                }
                return results;
            }
            catch (Exception ex)
            {
                var excMsg = ex.Message;
                return 0;
            }
        }


        /// <summary>
        /// Returns RequestID when a row in the user's company was updated, and 0 when no such row
        /// exists or the save throws.
        /// </summary>
        public int setRequestStatus(int RequestID, int Status, int Folder, LoginInfo LoginUser)
        {
            try
            {
                var request = db.quote_request.Where(q => q.quote_id == RequestID && q.company_id == LoginUser.company).FirstOrDefault();
                if (request != null)
                {
                    request.status = Status;
                    request.folder = Folder;
                    db.SaveChanges();
                    

                    return RequestID;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                var excMsg = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// On success, returns the same Items list the caller passed in, not items read back from
        /// the database. Returns null when SaveQuoteRequest returns 0 or throws.
        /// </summary>
        public List<QuoteRequestItem> AddQuoteRequest(QuoteRequestInfo Request, LoginInfo LoginUser)
        {
            try
            {
                var RequestID = SaveQuoteRequest(Request, LoginUser); 
                
                if ( RequestID == 0)
                {
                    return null;
                }

                return Request.Items;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:AddQuoteRequest", "");
                return null;
            }
        }

        

        /// <summary>
        /// Reloads the stored header and items, sets status 3, and saves them again through
        /// SaveQuoteRequest, returning the id that call gives back. If getRequest returns null,
        /// setting the status throws and the catch returns 0.
        /// </summary>
        public int submitRequest(int Quote_ID, LoginInfo LoginUser)
        {
            try
            {
                QuoteRequestInfo QuoteRequestInfo = new QuoteRequestInfo();
                QuoteRequestInfo.Header = getRequest(Quote_ID, LoginUser);
                QuoteRequestInfo.Items = getRequestItems(Quote_ID, LoginUser);
                QuoteRequestInfo.Header.status = 3;
                Quote_ID = SaveQuoteRequest(QuoteRequestInfo, LoginUser);

                

                
                return Quote_ID;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:submitRequest", "");
                return 0;
            }
        }





        /// <summary>
        /// Returns 1 whenever the delete_request command runs without throwing, whatever its
        /// result. Both the quote id and the user's company are passed to the database function.
        /// </summary>
        public int deleteRequest(SearchRequest Request, LoginInfo LoginUser)
        {
            try
            {
                var mainQuery = db.Database.ExecuteSqlCommand(" SELECT delete_request({0} , {1}); ", Request.quote_id, LoginUser.company);
                return 1;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:deleteRequest", "");
                return 0;
            }
        }
    }
}
