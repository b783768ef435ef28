/*
 * Reads subscription plans and pricing policies through an Entity Framework context, and records
 * enquiries, purchases and renewals of plans by companies. The listing methods project
 * sys_subscription rows into Subscription objects, filter them by their date window in memory, and
 * fill in user counts from sys_subscription_detail rows keyed by license type 1, 2 and 3. The
 * feature methods pivot the same data into row dictionaries whose columns are keyed "sid_" plus
 * the plan id. Purchase and renewal write a sys_company_subscription row, then one detail row per
 * license type copied from the plan, then invoice info, then a messenger call, saving after each
 * step so later rows can use generated ids. Every method works on the one context given to the
 * constructor, and no transaction spans the steps, so a failure partway leaves earlier saves in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic;
using System.Linq;
using System.Data.Entity;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.objects;

namespace SELMELIN.Data
{
    /// <summary>
    /// Stateless apart from the shared context: each call queries or writes through db and returns
    /// plain objects, booleans or string tables to the caller.
    /// </summary>
    public class SubscriptionManager
    {
        /* ************************************** Class Variables ************************************** */
        private ApplicationDbContext db { get; set; }
        #region "Class Constructor"
        /// <summary>
        /// Stores the caller's context; every query and SaveChanges in the class goes through it,
        /// and the class neither creates nor disposes it.
        /// </summary>
        public SubscriptionManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
        }
        #endregion
        #region "Merthods"
        /// <summary>
        /// Returns the plans that are flagged active and live and whose date window covers the
        /// current moment, cheapest first, each carrying its user counts and an alternating odd
        /// flag.
        /// </summary>
        public List<Subscription> GetAllSubscriptions()
        {
            // The numeric active and live columns must both equal 1; the projection turns active
            // into a bool, and sorting by price happens in the database before materialising.
            List<Subscription> subscriptions = db.sys_subscription
                .Where(s => s.active == 1 && s.live == 1)
                .Select(s => new Subscription
                {
                    active = s.active == 1,
                    code = s.code,
                    datefrom = s.datefrom,
                    dateto = s.dateto,
                    description = s.description,
                    id = s.id,
                    months = s.months,
                    original_price = s.original_price,
                    price = s.price
                })
                .OrderBy(r => r.price)
                .ToList();

            // This runs after ToList, so the .Date comparisons execute in memory. A null datefrom
            // or dateto makes the lifted comparison false, which is why null is tested separately,
            // and a dateto of DateTime.MinValue also counts as open-ended. Because dateto is cut
            // to midnight and compared with the full current time, a plan whose dateto is today is
            // already excluded by mid-morning, while a datefrom of today is included from
            // midnight.
            subscriptions = subscriptions.Where(s => (s.datefrom?.Date <= DateTime.Now || s.datefrom == null) && (s.dateto?.Date >= DateTime.Now || s.dateto == DateTime.MinValue || s.dateto == null)).ToList();

            // Alternates along the price-sorted list, so three plans get odd values true, false,
            // true.
            bool odd = true;
            foreach(Subscription sub in subscriptions)
            {
                // subdetails stays an unexecuted query. Each FirstOrDefault below sends its own
                // query, so every plan costs three extra round trips.
                var subdetails = db.sys_subscription_detail.Where(d => d.subscription_id == sub.id);
                // .users is read without a null check, so each plan is expected to have a detail
                // row for license types 1 (power), 2 (simple) and 3 (viewer).
                sub.power_users = subdetails.FirstOrDefault(d => d.license_type_id == 1).users;
                sub.simple_users = subdetails.FirstOrDefault(d => d.license_type_id == 2).users;
                sub.viewers = subdetails.FirstOrDefault(d => d.license_type_id == 3).users;
                sub.odd = odd;
                odd = !odd;
            }

            return subscriptions;
        }
        /// <summary>
        /// Builds a comparison table of the same active, live and currently valid plans. Each
        /// dictionary is one row, whose "description" key holds the row label and whose
        /// "sid_&lt;id&gt;" keys hold one cell per plan.
        /// </summary>
        public List<Dictionary<String, String>> GetAllSubscriptionFeatures()
        {
            List<Dictionary<String, String>> result = new List<Dictionary<string, string>>();

            // Ordering here is by id rather than price, so the column order differs from
            // GetAllSubscriptions.
            List<Subscription> subscriptions = db.sys_subscription
                .Where(s => s.active == 1 && s.live == 1)
                .Select(s => new Subscription
                {
                    active = s.active == 1,
                    code = s.code,
                    datefrom = s.datefrom,
                    dateto = s.dateto,
                    description = s.description,
                    id = s.id,
                    months = s.months,
                    original_price = s.original_price,
                    price = s.price
                })
                .OrderBy(r => r.id)
                .ToList();

            // Same in-memory date-window filter as in GetAllSubscriptions, with the same null and
            // DateTime.MinValue handling.
            subscriptions = subscriptions.Where(s => (s.datefrom?.Date <= DateTime.Now || s.datefrom == null) && (s.dateto?.Date >= DateTime.Now || s.dateto == DateTime.MinValue || s.dateto == null)).ToList();

            foreach (Subscription sub in subscriptions)
            {
                var subdetails = db.sys_subscription_detail.Where(d => d.subscription_id == sub.id);
                sub.power_users = subdetails.FirstOrDefault(d => d.license_type_id == 1).users;
                sub.simple_users = subdetails.FirstOrDefault(d => d.license_type_id == 2).users;
                sub.viewers = subdetails.FirstOrDefault(d => d.license_type_id == 3).users;
            }

            // Seven row dictionaries are created, each seeded with its label under "description"
            // before any plan columns are added.
            Dictionary<String, String> monthsDicitionary = new Dictionary<string, string>();
            monthsDicitionary.Add("description", "Months");

            Dictionary<String, String> puserssDicitionary = new Dictionary<string, string>();
            puserssDicitionary.Add("description", "PowerUsers");

            Dictionary<String, String> susersDicitionary = new Dictionary<string, string>();
            susersDicitionary.Add("description", "SimpleUsers");

            Dictionary<String, String> vusersDicitionary = new Dictionary<string, string>();
            vusersDicitionary.Add("description", "Viewers");

            Dictionary<String, String> orgPriceDicitionary = new Dictionary<string, string>();
            orgPriceDicitionary.Add("description", "OriginalPrice");

            Dictionary<String, String> discountDicitionary = new Dictionary<string, string>();
            discountDicitionary.Add("description", "Discount");

            Dictionary<String, String> finalPriceDicitionary = new Dictionary<string, string>();
            finalPriceDicitionary.Add("description", "FinalPrice");

            // Adds one cell per plan to every row, so all seven rows end up with the same set of
            // "sid_" keys.
            foreach (Subscription sub in subscriptions)
            {
                monthsDicitionary.Add("sid_" + sub.id.ToString(), sub.months.ToString());
                puserssDicitionary.Add("sid_" + sub.id.ToString(), sub.power_users.ToString());
                susersDicitionary.Add("sid_" + sub.id.ToString(), sub.simple_users.ToString());
                vusersDicitionary.Add("sid_" + sub.id.ToString(), sub.viewers.ToString());
                orgPriceDicitionary.Add("sid_" + sub.id.ToString(), sub.original_price.ToString());
                // Discount is the percentage off original_price, rounded to a whole number with
                // Math.Round's default to-even rule. For example, original 80 and price 70 give 10
                // * 100 / 80 = 12.5, which rounds to 12 and is stored as "12%".
                discountDicitionary.Add("sid_" + sub.id.ToString(), Math.Round(((sub.original_price - sub.price) * 100 / sub.original_price), 0).ToString() + "%");
                finalPriceDicitionary.Add("sid_" + sub.id.ToString(), sub.price.ToString());
            }

            // The rows are returned in a fixed order: months, power users, simple users, viewers,
            // original price, discount, final price.
            result.Add(monthsDicitionary);
            result.Add(puserssDicitionary);
            result.Add(susersDicitionary);
            result.Add(vusersDicitionary);
            result.Add(orgPriceDicitionary);
            result.Add(discountDicitionary);
            result.Add(finalPriceDicitionary);

            return result;
        }

        /// <summary>
        /// Concatenates the active pricing policies of four tables into one list, tagged by
        /// policy_type "month", "power", "simple" and "amount" in that order. Each group is sorted
        /// by its upper bound, highest first.
        /// </summary>
        public List<SubscriptionPolicy> GetAllSubscriptionPolicies()
        {
            List<SubscriptionPolicy> policies = new List<SubscriptionPolicy>();

            // For the unit-based kinds, units_from, units_to and price carry the policy, and the
            // amount and discount fields are set to 0.
            policies.AddRange(db.sys_policy_month.Where(p => p.active == 1).OrderByDescending(p => p.monthto).Select(p => new SubscriptionPolicy
            {
                policy_id = p.id,
                policy_type = "month",
                code = p.code,
                description = p.description,
                units_from = p.monthfrom,
                units_to = p.monthto,
                price = p.price,
                amount_from = 0,
                amount_to = 0,
                discount = 0
            }));

            policies.AddRange(db.sys_policy_puser.Where(p => p.active == 1).OrderByDescending(p => p.numberto).Select(p => new SubscriptionPolicy
            {
                policy_id = p.id,
                policy_type = "power",
                code = p.code,
                description = p.description,
                units_from = p.numberfrom,
                units_to = p.numberto,
                price = p.price,
                amount_from = 0,
                amount_to = 0,
                discount = 0
            }));

            policies.AddRange(db.sys_policy_suser.Where(p => p.active == 1).OrderByDescending(p => p.numberto).Select(p => new SubscriptionPolicy
            {
                policy_id = p.id,
                policy_type = "simple",
                code = p.code,
                description = p.description,
                units_from = p.numberfrom,
                units_to = p.numberto,
                price = p.price,
                amount_from = 0,
                amount_to = 0,
                discount = 0
            }));

            // Amount policies are the reverse: they carry amount_from, amount_to and discount, and
            // leave the unit and price fields at 0.
            policies.AddRange(db.sys_policy_amount.Where(p => p.active == 1).OrderByDescending(p => p.amountto).Select(p => new SubscriptionPolicy
            {
                policy_id = p.id,
                policy_type = "amount",
                code = p.code,
                description = p.description,
                units_from = 0,
                units_to = 0,
                price = 0,
                amount_from = p.amountfrom,
                amount_to = p.amountto,
                discount = p.discount
            }));

            return policies;
        }

        /// <summary>
        /// Takes a company subscription id, not a plan id, and resolves it to the plan it points
        /// at. There is no active, live or date filter, so custom and expired plans are returned
        /// too.
        /// </summary>
        public Subscription GetSubscription(int company_subscription_id)
        {
            // FirstOrDefault on an int projection yields 0 when no company subscription matches.
            int sub_id = db.sys_company_subscription
                .Where(c => c.id == company_subscription_id)
                .Select(c => c.subscription_id)
                .FirstOrDefault();

            // There is no try/catch in this method, so any exception from these queries or from
            // reading the detail rows reaches the caller.
            Subscription subscription = db.sys_subscription
                .Where(s => s.id == sub_id)
                .Select(s => new Subscription
                {
                    active = s.active == 1,
                    code = s.code,
                    datefrom = s.datefrom,
                    dateto = s.dateto,
                    description = s.description,
                    id = s.id,
                    months = s.months,
                    original_price = s.original_price,
                    price = s.price
                })
                .FirstOrDefault();

            // Same three per-license lookups as in the list methods, each expecting a detail row
            // to exist.
            var subdetails = db.sys_subscription_detail.Where(d => d.subscription_id == subscription.id);
            subscription.power_users = subdetails.FirstOrDefault(d => d.license_type_id == 1).users;
            subscription.simple_users = subdetails.FirstOrDefault(d => d.license_type_id == 2).users;
            subscription.viewers = subdetails.FirstOrDefault(d => d.license_type_id == 3).users;

            return subscription;
        }

        /// <summary>
        /// Produces the same seven-row table layout as GetAllSubscriptionFeatures, but for a single
        /// plan looked up directly by its sys_subscription id, so each row has one "sid_" cell.
        /// </summary>
        public List<Dictionary<String, String>> GetSubscriptionFeatures(int subscription_id)
        {
            List<Dictionary<String, String>> result = new List<Dictionary<string, string>>();

            // Unlike the listing, this lookup ignores active, live and the date window.
            Subscription subscription = db.sys_subscription
                .Where(s => s.id == subscription_id)
                .Select(s => new Subscription
                {
                    active = s.active == 1,
                    code = s.code,
                    datefrom = s.datefrom,
                    dateto = s.dateto,
                    description = s.description,
                    id = s.id,
                    months = s.months,
                    original_price = s.original_price,
                    price = s.price
                })
                .FirstOrDefault();

            var subdetails = db.sys_subscription_detail.Where(d => d.subscription_id == subscription.id);
            subscription.power_users = subdetails.FirstOrDefault(d => d.license_type_id == 1).users;
            subscription.simple_users = subdetails.FirstOrDefault(d => d.license_type_id == 2).users;
            subscription.viewers = subdetails.FirstOrDefault(d => d.license_type_id == 3).users;

            Dictionary<String, String> monthsDicitionary = new Dictionary<string, string>();
            monthsDicitionary.Add("description", "Months");

            Dictionary<String, String> puserssDicitionary = new Dictionary<string, string>();
            puserssDicitionary.Add("description", "PowerUsers");

            Dictionary<String, String> susersDicitionary = new Dictionary<string, string>();
            susersDicitionary.Add("description", "SimpleUsers");

            Dictionary<String, String> vusersDicitionary = new Dictionary<string, string>();
            vusersDicitionary.Add("description", "Viewers");

            Dictionary<String, String> orgPriceDicitionary = new Dictionary<string, string>();
            orgPriceDicitionary.Add("description", "OriginalPrice");

            Dictionary<String, String> discountDicitionary = new Dictionary<string, string>();
            discountDicitionary.Add("description", "Discount");

            Dictionary<String, String> finalPriceDicitionary = new Dictionary<string, string>();
            finalPriceDicitionary.Add("description", "FinalPrice");

            // The discount cell uses the same formula and rounding as the multi-plan table.
            monthsDicitionary.Add("sid_" + subscription.id.ToString(), subscription.months.ToString());
            puserssDicitionary.Add("sid_" + subscription.id.ToString(), subscription.power_users.ToString());
            susersDicitionary.Add("sid_" + subscription.id.ToString(), subscription.simple_users.ToString());
            vusersDicitionary.Add("sid_" + subscription.id.ToString(), subscription.viewers.ToString());
            orgPriceDicitionary.Add("sid_" + subscription.id.ToString(), subscription.original_price.ToString());
            discountDicitionary.Add("sid_" + subscription.id.ToString(), Math.Round(((subscription.original_price - subscription.price) * 100 / subscription.original_price), 0).ToString() + "%");
            finalPriceDicitionary.Add("sid_" + subscription.id.ToString(), subscription.price.ToString());

            result.Add(monthsDicitionary);
            result.Add(puserssDicitionary);
            result.Add(susersDicitionary);
            result.Add(vusersDicitionary);
            result.Add(orgPriceDicitionary);
            result.Add(discountDicitionary);
            result.Add(finalPriceDicitionary);

            return result;
        }

        /// <summary>
        /// Records an enquiry for a plan configuration, then passes the person's username and the
        /// company name to the messenger. Returns false if any step throws.
        /// </summary>
        public bool SaveSubscriptionQuery(int person_id, int company_id, Subscription subscription)
        {
            try
            {
                // price is stored as 0, and only original_price is copied from the request.
                sys_subscription_query q = new sys_subscription_query
                {
                    months = subscription.months,
                    pusers = subscription.power_users,
                    susers = subscription.simple_users,
                    vusers = subscription.viewers,
                    original_price = subscription.original_price,
                    price = 0,
                    create_date = DateTime.Now,
                    person_id = person_id,
                    company_id = company_id
                };

                db.sys_subscription_query.Add(q);
                // The enquiry is saved before the name lookups and the messenger call, so it stays
                // stored even if those later throw and the method returns false.
                db.SaveChanges();

                // A missing person or company makes FirstOrDefault return null, and the
                // dereference lands in the catch below.
                string username = db.person.Where(p => p.person_id == person_id).FirstOrDefault().username;
                string companyname = db.company.Where(c => c.company_id == company_id).FirstOrDefault().name;
                Messaging.OldMessenger.SendSubscriptionQueryMail(username, companyname);
                return true;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, under a fixed location tag.
                ErrorHandler.ErrorLog(ex.Message, "Data:SubscriptionManager:SaveSubscriptionQuery", "");
                return false;
            }
        }

        /// <summary>
        /// Add a company's subscription
        /// </summary>
        public bool AddCompanySubscription(SubscriptionBuy sub, int company_id, string username)
        {
            try
            {
                // An id of 0 marks a custom configuration that has no plan row yet; any other id
                // is used as an existing plan.
                int system_subscription_id = sub.subscription.id;

                // AddCustomSubscription returns the new plan id, or -1 if it failed.
                if (sub.subscription.id == 0)
                {
                    //Custom subscription
                    system_subscription_id = AddCustomSubscription(sub.subscription, username);
                }

                // Stops before writing anything for the company when no usable plan id was
                // obtained.
                if (system_subscription_id <= 0)
                {
                    return false;//ERR
                }

                sys_company_subscription cs = new sys_company_subscription
                {
                    subscription_id = system_subscription_id,
                    company_id = company_id,
                    datefrom = DateTime.Now
                };
                // Reloads the plan row to get its months. The period starts now and ends months
                // later through AddMonths, which clamps to the last valid day, so the 31st plus
                // one month lands on the last day of a shorter month.
                sys_subscription sub_info = db.sys_subscription.Where(s => s.id == cs.subscription_id).FirstOrDefault();
                cs.dateto = cs.datefrom.AddMonths(sub_info.months);
                db.sys_company_subscription.Add(cs);
                // Saved before the detail rows so that cs.id is filled and can be stored in
                // company_subscription_id.
                db.SaveChanges();
                var subdetails = db.sys_subscription_detail.Where(p => p.subscription_id == sub_info.id);
                var PowerUsers = subdetails.FirstOrDefault(p => p.license_type_id == 1);
                var SimpleUsers = subdetails.FirstOrDefault(p => p.license_type_id == 2);
                var Viewers = subdetails.FirstOrDefault(p => p.license_type_id == 3);

                // Power and simple rows are written only when the plan has a matching detail. The
                // viewer row below is written unconditionally and reads Viewers.users directly.
                if (PowerUsers != null)
                {
                    sys_company_subscription_details csd = new sys_company_subscription_details
                        {
                            company_id = cs.company_id,
                            subscription_id = cs.subscription_id,
                            company_subscription_id = cs.id,
                            datefrom = cs.datefrom,
                            dateto = cs.dateto,
                            license_type_id = 1,
                            users = PowerUsers.users,
                            active = true
                        };
                    db.sys_company_subscription_details.Add(csd);
                    db.SaveChanges();
                }

                if (SimpleUsers != null)
                {
                    sys_company_subscription_details csd = new sys_company_subscription_details
                    {
                        company_id = cs.company_id,
                        subscription_id = cs.subscription_id,
                        company_subscription_id = cs.id,
                        datefrom = cs.datefrom,
                        dateto = cs.dateto,
                        license_type_id = 2,
                        users = SimpleUsers.users,
                        active = true
                    };
                    db.sys_company_subscription_details.Add(csd);
                    db.SaveChanges();
                }

                // Each detail row copies the period of the company subscription, so all license
                // rows share its datefrom and dateto.
                sys_company_subscription_details csdv = new sys_company_subscription_details
                {
                    company_id = cs.company_id,
                    subscription_id = cs.subscription_id,
                    company_subscription_id = cs.id,
                    datefrom = cs.datefrom,
                    dateto = cs.dateto,
                    license_type_id = 3,
                    users = Viewers.users,
                    active = true
                };
                db.sys_company_subscription_details.Add(csdv);
                db.SaveChanges();
                // SaveInvoiceInfo rethrows on failure, and that lands in this method's catch. By
                // then the company subscription and its details are already saved, yet the method
                // returns false.
                SaveInvoiceInfo(cs.id, sub.invoice, username);
                string companyname = db.company.Where(c => c.company_id == company_id).FirstOrDefault().name;
                Messaging.OldMessenger.SendSubscriptionBuyMail(username, companyname);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SubscriptionManager:AddCompanySubscription", "");
                return false;
            }
        }

        /// <summary>
        /// Creates a plan row for a one-off configuration and returns its id, or -1 after logging
        /// the error.
        /// </summary>
        private int AddCustomSubscription(Subscription sub, string username)
        {
            try
            {
                // The code is a fresh GUID string and live is 0, so the plan never appears in the
                // live listings. Its own date window is today through tomorrow, while active is 1.
                sys_subscription sub_info = new sys_subscription
                {
                    code = Guid.NewGuid().ToString(),
                    description = @"Custom",
                    datefrom = DateTime.Now,
                    dateto = DateTime.Now.AddDays(1),
                    months = sub.months,
                    original_price = sub.original_price,
                    price = sub.price,
                    active = 1,
                    live = 0
                };
                db.sys_subscription.Add(sub_info);
                // Saved first so that sub_info.id is available for the three detail rows.
                db.SaveChanges();

                // One detail row per license type 1, 2 and 3 is always added, even when the count
                // is 0.
                db.sys_subscription_detail.Add(new sys_subscription_detail
                {
                    subscription_id = sub_info.id,
                    license_type_id = 1,//Power
                    users = sub.power_users,
                    active = true
                });

                db.sys_subscription_detail.Add(new sys_subscription_detail
                {
                    subscription_id = sub_info.id,
                    license_type_id = 2,//Simple
                    users = sub.simple_users,
                    active = true
                });

                db.sys_subscription_detail.Add(new sys_subscription_detail
                {
                    subscription_id = sub_info.id,
                    license_type_id = 3,//Viewe
                    users = sub.viewers,
                    active = true
                });

                // A failure here leaves the plan row saved from the first SaveChanges but without
                // its details, and the method returns -1.
                db.SaveChanges();
                return sub_info.id;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SubscriptionManager:AddCustomSubscription", "user:" + username);
                return -1;
            }
        }

        /// <summary>
        /// Stores the buyer's invoice fields against a company subscription and stamps them with
        /// the current time and username.
        /// </summary>
        private bool SaveInvoiceInfo(int company_subscription_id, Invoice invoice, string username)
        {
            try
            {
                sys_company_subscription_buy_invoice_info invoice_info = new sys_company_subscription_buy_invoice_info
                {
                    company_subscription_id = company_subscription_id,
                    address_line1 = invoice.address_line1,
                    address_line2 = invoice.address_line2,
                    city = invoice.city,
                    company_name = invoice.company_name,
                    country = invoice.country,
                    industry = invoice.industry,
                    post_code = invoice.post_code,
                    state = invoice.state,
                    vat_number = invoice.vat_number,
                    create_date = DateTime.Now,
                    create_user = username
                };

                db.sys_company_subscription_buy_invoice_info.Add(invoice_info);
                db.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SubscriptionManager:SaveInvoiceInfo", "");
                // Logs and then rethrows, unlike the other writers, so the caller's catch decides
                // the outcome. The callers ignore the true return value.
                throw ex;
            }
        }

        /// <summary>
        /// Extends a company subscription with a new period that starts the day after the old one
        /// ends, moves person permissions to it, stores invoice info and calls the renewal
        /// messenger. Returns false on any failed check or exception.
        /// </summary>
        public bool RenewCompanySubscription(int company_subscription_id, Invoice invoice, string username)
        {
            try
            {
                // A missing company subscription makes prev_csub null, and the next line then
                // falls into the catch, returning false.
                var prev_csub = db.sys_company_subscription.Where(s => s.id == company_subscription_id).FirstOrDefault();
                int company_id = prev_csub.company_id;
                int previous_subscription_id = prev_csub.subscription_id;

                // A stored plan id of 0 or below is treated as unusable.
                if (previous_subscription_id <= 0)
                {
                    return false;//ERR
                }
                sys_subscription previous_subscription = db.sys_subscription
                    .Where(s => s.id == previous_subscription_id)
                    .FirstOrDefault();

                if (previous_subscription == null)
                {
                    return false;//ERR
                }
                // When the referenced plan has active 0, its months, prices and user counts are
                // copied into a new custom plan, and the renewal then uses that new plan.
                if (previous_subscription.active == 0)//It is a custom subscription that expired and could not be assigned to a new CS
                {
                    var prev_subscription_details = db.sys_subscription_detail.Where(p => p.subscription_id == previous_subscription.id);
                    var PowerUsers = prev_subscription_details.FirstOrDefault(p => p.license_type_id == 1);
                    var SimpleUsers = prev_subscription_details.FirstOrDefault(p => p.license_type_id == 2);
                    var Viewers = prev_subscription_details.FirstOrDefault(p => p.license_type_id == 3);
                    // Missing detail rows become a count of 0 here, so AddCustomSubscription still
                    // writes all three license rows.
                    Subscription new_subscription = new Subscription
                    {
                        months = previous_subscription.months,
                        original_price = previous_subscription.original_price,
                        price = previous_subscription.price,
                        active = true,
                        power_users = (PowerUsers == null) ? 0 : PowerUsers.users,
                        simple_users = (SimpleUsers == null) ? 0 : SimpleUsers.users,
                        viewers = (Viewers == null) ? 0 : Viewers.users
                    };
                    // The copy gets its own GUID code and has live set to 0, like any custom plan.
                    int new_subscription_id = AddCustomSubscription(new_subscription, username);
                    if (previous_subscription_id <= 0)
                    {
                        return false;//ERR
                    }
                    // The freshly created row replaces previous_subscription, so everything below
                    // links the new company subscription to the copy.
                    previous_subscription = db.sys_subscription
                        .Where(s => s.id == new_subscription_id)
                        .FirstOrDefault();
                    if (previous_subscription == null)
                    {
                        return false;//ERR
                    }
                }
                // The new period starts one day after the old dateto and runs for the plan's
                // months. For example, with months 12 and an old dateto on day D, datefrom is D+1
                // and dateto is D+1 plus 12 months. prev_company_sub_id links the new row back to
                // the one being renewed.
                sys_company_subscription cs = new sys_company_subscription
                {
                    //Power users,Simple users, Viewers, original_price,price,code,description,months are copied to a system_subscription instance and is accessible to the new company subscription
                    subscription_id = previous_subscription.id,
                    company_id = company_id,
                    datefrom = prev_csub.dateto.AddDays(1),
                    prev_company_sub_id = company_subscription_id,
                    dateto = prev_csub.dateto.AddDays(1).AddMonths(previous_subscription.months)
                };
                db.sys_company_subscription.Add(cs);
                // Saved before the details and the permission move so that cs.id is available to
                // both.
                db.SaveChanges();
                var subdetails = db.sys_subscription_detail.Where(p => p.subscription_id == previous_subscription.id);
                var PowerUser = subdetails.FirstOrDefault(p => p.license_type_id == 1);
                var SimpleUser = subdetails.FirstOrDefault(p => p.license_type_id == 2);
                var Viewer = subdetails.FirstOrDefault(p => p.license_type_id == 3);

                if (PowerUser != null)
                {
                    sys_company_subscription_details csd = new sys_company_subscription_details
                    {
                        company_id = cs.company_id,
                        subscription_id = cs.subscription_id,
                        company_subscription_id = cs.id,
                        datefrom = cs.datefrom,
                        dateto = cs.dateto,
                        license_type_id = 1,
                        users = PowerUser.users,
                        active = true
                    };
                    db.sys_company_subscription_details.Add(csd);
                    db.SaveChanges();
                }

                if (SimpleUser != null)
                {
                    sys_company_subscription_details csd = new sys_company_subscription_details
                    {
                        company_id = cs.company_id,
                        subscription_id = cs.subscription_id,
                        company_subscription_id = cs.id,
                        datefrom = cs.datefrom,
                        dateto = cs.dateto,
                        license_type_id = 2,
                        users = SimpleUser.users,
                        active = true
                    };
                    db.sys_company_subscription_details.Add(csd);
                    db.SaveChanges();
                }

                // As in AddCompanySubscription, the viewer row is always written and reads
                // Viewer.users without a null check.
                sys_company_subscription_details csdv = new sys_company_subscription_details
                {
                    company_id = cs.company_id,
                    subscription_id = cs.subscription_id,
                    company_subscription_id = cs.id,
                    datefrom = cs.datefrom,
                    dateto = cs.dateto,
                    license_type_id = 3,
                    users = Viewer.users,
                    active = true
                };
                db.sys_company_subscription_details.Add(csdv);
                db.SaveChanges();
                // If moving permissions fails, the method returns false, but the new company
                // subscription and its details are already saved, and no invoice info or messenger
                // call follows.
                if (!UpdatePersonPermissions(company_subscription_id, cs.id))
                {
                    return false;//ERR
                }
                // Invoice info is attached to the new company subscription, not the one being
                // renewed.
                SaveInvoiceInfo(cs.id, invoice, username);
                string companyname = db.company.Where(c => c.company_id == company_id).FirstOrDefault().name;
                Messaging.OldMessenger.SendSubscriptionRenewMail(username, companyname);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SubscriptionManager:RenewCompanySubscription", "");
                return false;
            }
        }

        /// <summary>
        /// Repoints every person permission with license_type above 0 from the old company
        /// subscription to the new one. Rows with license_type 0 or below stay on the old one.
        /// </summary>
        private bool UpdatePersonPermissions(int old_company_subscription_id, int new_company_subscription_id)
        {
            try
            {
                var tobeupdated = db.person_permissions.Where(s => s.company_subscription_id == old_company_subscription_id && s.license_type > 0);
                // ToList loads the matching entities before they are changed, so the loop edits
                // tracked objects instead of enumerating a live query.
                foreach (var updateentity in tobeupdated.ToList())
                {
                    updateentity.company_subscription_id = new_company_subscription_id;
                }
                // One SaveChanges commits all the reassignments together. When nothing matched, it
                // has nothing to write and the method still returns true.
                db.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SubscriptionManager:UpdatePersonPermissions", "");
                return false;
            }
        }

        #endregion
    }
}
