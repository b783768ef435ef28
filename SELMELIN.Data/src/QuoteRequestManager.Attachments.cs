/*
 * Handles offer-upgrade flags, per-person read flags, quote request attachments and stored request
 * files for quote requests. The two upgrade methods set enable_upgrade_offer on an offer and its
 * items. They then send an in-app notification and a mail to every person linked to the offer's
 * company. Files are stored as byte arrays in quote_request_file, each with a version and a random
 * URL code. Attachments copy the file's id, name, extension, URL code and version, so an
 * attachment must be updated after its file gets a new version. Most methods log exceptions and
 * return false or null, but the file-manager methods let exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.EntityModels;
using System.Data.SqlClient;
using System.Data;
using SELMELIN.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity;
using Microsoft.AspNet.Identity;
using System.Linq.Dynamic;
using System.Security.Cryptography;
using System.IO;
using Dapper;
using Npgsql;

namespace SELMELIN.Data {
	/// <summary>
	/// Defines database inputs and outputs for the quote requests.
	/// </summary>
	public partial class QuoteRequestManager {
		/// <summary>
		/// Flags the offer and its runner-up items as upgradable, then notifies the offer's
		/// company. If no offer matches, the later reads of the offer's company and quote ids
		/// throw, and the method logs and returns false.
		/// </summary>
		public bool EnableOfferUpgrade(LoginInfo loginUser, int offerid) {
			try {
				//Get offer on pointed id
				var offer = db.quote_offer.Where(o => o.offer_id == offerid).FirstOrDefault();
				if (offer != null) {
					offer.enable_upgrade_offer = 1;
					db.SaveChanges();
				}

				//Enable offer items to be uppgrades.
				foreach (var item in db.quote_offer_item.Where(o => o.offer_id == offerid).ToList()) {
					// Only runner-up items are flagged; items with any other status keep their
					// current value.
					if (item.status == (int)OfferItemStatus.Runner_Up) { //Runner Up
						item.enable_upgrade_offer = 1;
					}
				}
				// One save writes every item change made in the loop above.
				db.SaveChanges();

				//Notify targeted supplier.
				notificationManager notification = new notificationManager(db);
				// This query is deferred and runs when the foreach enumerates it, joining company
				// membership to people for the offer's company.
				var supplies = (from cp in db.company_people
								join p in db.person on cp.person_id equals p.person_id
								where cp.company_id == offer.company_id
								select p);

				var request = db.quote_request.Where(r => r.quote_id == offer.quote_id).FirstOrDefault();

				string subject = "Offer upgrade activation notification.";
				string msg = "Upgrading has been enabled by the requestor, on your company's offer, for request '#" + request.quote_id + ": " + request.quote_descr + "'";

				foreach (var sup in supplies) {
					// If a notification or mail call throws, the flags above are already saved,
					// yet the method returns false.
					notification.CreateNewNotification(sup.person_id, "Request", msg, "SELMELIN: " + subject, "Info", 0, offer.company_id);
					SELMELIN.Data.Messaging.OldMessenger.SendGeneralNotificationMail(sup.email, msg, subject);
				}
				return true;
			} catch (Exception ex) {
				ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:EnableOfferUpgrade", "");
				return false;
			}

		}

		/// <summary>
		/// Works from a single item: it flags that item, then flags its parent offer, then notifies
		/// the company with the item's description in the message. An unknown item id throws on the
		/// first assignment and returns false.
		/// </summary>
		public bool EnableOfferItemUpgrade(LoginInfo loginInfo, int offerItemId) {
			try {
				var item = db.quote_offer_item.Where(o => o.offer_item_id == offerItemId).FirstOrDefault();
				var offerid = 0;
				item.enable_upgrade_offer = 1;
				offerid = item.offer_id;
				// The item is saved before the offer is loaded, so the item flag stays saved even
				// if a later step fails.
				db.SaveChanges();
				var offer = db.quote_offer.Where(o => o.offer_id == offerid).FirstOrDefault();
				offer.enable_upgrade_offer = 1;
				db.SaveChanges();

				//Notify targeted supplier.
				notificationManager notification = new notificationManager(db);
				var supplies = (from cp in db.company_people
								join p in db.person on cp.person_id equals p.person_id
								where cp.company_id == offer.company_id
								select p);

				var request = db.quote_request.Where(r => r.quote_id == offer.quote_id).FirstOrDefault();

				string subject = "Offer upgrade activation notification.";
				string msg = "Upgrading has been enabled by the requestor, on your company's offer, of request '#" + request.quote_id + ": " + request.quote_descr + "' for item '" + item.product_descr + "'.";

				foreach (var sup in supplies) {
					notification.CreateNewNotification(sup.person_id, "Request", msg, "SELMELIN: " + subject, "Info", 0, offer.company_id);
					SELMELIN.Data.Messaging.OldMessenger.SendGeneralNotificationMail(sup.email, msg, subject);
				}
				return true;
			} catch (Exception ex) {
				ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:EnableOfferItemUpgrade", "");
				return false;
			}
		}

		/// <summary>
		/// Upserts a read flag for this person on a running request. The first call inserts a row
		/// with view_status 1, and later calls set the existing row back to 1.
		/// </summary>
		public bool SetRunningRequestViewStatusRead(LoginInfo loginUser, int quoteID) {
			try {
				int personID = loginUser.person_id;
				var rqviwestatus = db.quote_request_running_view_status.Where(o => o.person_id == personID && o.quote_id == quoteID).FirstOrDefault();
				if (rqviwestatus != null) {
					rqviwestatus.view_status = 1;
				} else {
					SELMELIN.Data.EntityModels.quote_request_running_view_status rl = new SELMELIN.Data.EntityModels.quote_request_running_view_status();
					rl.quote_id = quoteID;
					rl.person_id = personID;
					rl.view_status = 1;
					db.quote_request_running_view_status.Add(rl);

				}
				db.SaveChanges();
				return true;
			} catch (Exception ex) {
				ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:SetRunningRequestViewStatusRead", "");
				return false;
			}
		}

		/// <summary>
		/// Same upsert as the running-request version, keyed by person and offer instead of person
		/// and quote.
		/// </summary>
		public bool SetIncomingOfferViewStatusRead(LoginInfo loginUser, int offerID) {
			try {
				int personID = loginUser.person_id;
				var rqviwestatus = db.quote_offer_view_status.Where(o => o.person_id == personID && o.offer_id == offerID).FirstOrDefault();
				if (rqviwestatus != null) {
					rqviwestatus.view_status = 1;
				} else {
					SELMELIN.Data.EntityModels.quote_offer_view_status rl = new SELMELIN.Data.EntityModels.quote_offer_view_status();
					rl.offer_id = offerID;
					rl.person_id = personID;
					rl.view_status = 1;
					db.quote_offer_view_status.Add(rl);

				}
				db.SaveChanges();
				return true;
			} catch (Exception ex) {
				ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:SetIncomingOfferViewStatusRead", "");
				return false;
			}
		}

		#region Files & Attachments

		/// <summary>
		/// Links an already saved file to a quote. upFile needs its file_id, which addRequestFile
		/// sets when it saves. The company and user come from the login.
		/// </summary>
		public quote_request_attachment addRequestAttachment(int quoteID, quote_request_file upFile, LoginInfo loginUser) {
			try {
				var att = new quote_request_attachment();
				att.active = true;
				att.quote_id = quoteID;
				att.company_id = loginUser.company;
				att.file_id = upFile.file_id;
				att.create_user = loginUser.username;
				att.last_user = loginUser.username;
				att.filename = upFile.filename;
				att.extension = upFile.extension;
				att.urlcode = upFile.urlcode;
				att.version = upFile.version;
				att.create_date = DateTime.Now;
				att.create_time = DateTime.Now.TimeOfDay;
				att.last_update = DateTime.Now;
				att.last_time = DateTime.Now.TimeOfDay;
				db.quote_request_attachment.Add(att);
				db.SaveChanges();
				return att;
			} catch (Exception ex) {
				ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:addRequestAttachment", "");
				return null;
			}
		}

		public quote_request_attachment updateRequestAttachment(int quoteID, quote_request_file upFile, string urlcode, LoginInfo loginUser) {
			try {
				// The lookup is scoped to the caller's company and the current URL code. If no row
				// matches, att is null, so the next line throws and the method returns null.
				var att = db.quote_request_attachment.Where(cca => cca.company_id == loginUser.company && cca.quote_id == quoteID && cca.urlcode == urlcode).FirstOrDefault();
				att.active = true;
				att.quote_id = quoteID;
				att.company_id = loginUser.company;
				att.file_id = upFile.file_id;
				att.last_user = loginUser.username;
				att.filename = upFile.filename;
				att.extension = upFile.extension;
				// The attachment takes the file's URL code, which updateRequestFile replaces on
				// every new version, so callers must use the returned code afterwards.
				att.urlcode = upFile.urlcode;
				att.version = upFile.version;
				att.last_update = DateTime.Now;
				att.last_time = DateTime.Now.TimeOfDay;
				db.SaveChanges();
				return att;
			} catch (Exception ex) {
				ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:updateRequestAttachment", "");
				return null;
			}
		}

		public List<quote_request_attachment> getRequestAttachments(int quoteID, LoginInfo loginUser) {
			try {
				// Filters only by quote and active flag, so active attachments from any company on
				// the quote are returned. loginUser is used only in the error log.
				return db.quote_request_attachment.Where(a => a.quote_id == quoteID && a.active == true).ToList();

			} catch (Exception ex) {
				ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:getRequestAttachments", loginUser.company.ToString());
				return null;
			}


		}

		public quote_request_attachment getRequestAttachment(int quoteID, string urlcode, LoginInfo loginUser) {
			try {
				// Returns null both when nothing matches and when the query fails.
				return db.quote_request_attachment.Where(a => a.quote_id == quoteID && a.urlcode == urlcode && a.active == true).FirstOrDefault();
			} catch (Exception ex) {
				ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:getRequestAttachment", urlcode);
				return null;
			}
		}

		public bool deleteRequestAttachment(int requestID, string urlcode, LoginInfo loginUser) {
			try {
				// The row is removed outright rather than marked inactive. With no match, data is
				// null and Remove throws, so the method returns false.
				var data = db.quote_request_attachment.Where(a => a.company_id == loginUser.company && a.quote_id == requestID && a.urlcode == urlcode && a.active == true).FirstOrDefault();
				db.quote_request_attachment.Remove(data);
				db.SaveChanges();
				return true;
			} catch (Exception ex) {
				ErrorHandler.ErrorLog(ex.Message, "Data:QuoteRequestManager:quote_request_attachment", urlcode);
				return false;
			}
		}

		#endregion Files & Attachments

		#region File Manager Functions

		public quote_request_file updateRequestFile(MemoryStream memstr, string filename, int prevfileID, string prevUrlCode, LoginInfo loginUser) {
			// Copies the current file row into the history table before overwriting it, so the
			// previous version and its bytes stay available.
			var queryquote = db.quote_request_file.Where(f => f.file_id == prevfileID && f.urlcode == prevUrlCode).FirstOrDefault();
			var fh = new quote_request_file_history();
			fh.file_id = queryquote.file_id;
			fh.version = queryquote.version;
			fh.active = queryquote.active;
			fh.create_user = queryquote.create_user;
			fh.last_user = queryquote.last_user;
			fh.filename = queryquote.filename;
			fh.extension = queryquote.extension;
			fh.urlcode = queryquote.urlcode;
			fh.filedata = queryquote.filedata;
			fh.create_date = queryquote.create_date;
			fh.create_time = queryquote.create_time;
			db.quote_request_file_history.Add(fh);

			queryquote.last_user = loginUser.username;
			// Path.GetFileName drops any directory, and the extension is stored without its dot.
			// For example, "C:\docs\plan.pdf" gives "plan.pdf" and "pdf", and a name with no
			// extension gives an empty extension.
			queryquote.filename = Path.GetFileName(filename);
			queryquote.extension = Path.GetExtension(filename).TrimStart('.');
			// Each version gets a fresh URL code, so lookups with the old code and same file id no
			// longer find this row.
			queryquote.urlcode = GenerateUrlFriendlyGuid();
			// Version increases by one, for example from 1 to 2; the history row keeps the old
			// number.
			queryquote.version = (queryquote.version + 1);
			queryquote.filedata = memstr.ToArray();
			// The creation stamps are reset to now, so they describe the current version; the
			// earlier ones are kept in history.
			queryquote.create_date = DateTime.Now;
			queryquote.create_time = DateTime.Now.TimeOfDay;
			queryquote.last_update = DateTime.Now;
			queryquote.last_time = DateTime.Now.TimeOfDay;
			// One save writes the history insert and the overwrite together.
			db.SaveChanges();
			return queryquote;
		}

		public quote_request_file addRequestFile(MemoryStream memstr, string filename, LoginInfo loginUser) {
			quote_request_file query = new quote_request_file();
			query.active = true;
			query.create_user = loginUser.username;
			query.last_user = loginUser.username;
			query.filename = Path.GetFileName(filename);
			query.extension = Path.GetExtension(filename).TrimStart('.');
			query.urlcode = GenerateUrlFriendlyGuid();
			// New files start at version 1, which updateRequestFile raises on each replacement.
			query.version = 1;
			query.filedata = memstr.ToArray();
			query.create_date = DateTime.Now;
			query.create_time = DateTime.Now.TimeOfDay;
			query.last_update = DateTime.Now;
			query.last_time = DateTime.Now.TimeOfDay;
			db.quote_request_file.Add(query);
			db.SaveChanges();
			return query;
		}

		public quote_request_file getRequestFile(int file_id, string urlcode) {
			// Both the id and the URL code must match, so an id alone finds nothing; no match
			// returns null.
			return db.quote_request_file.Where(f => f.file_id == file_id && f.urlcode == urlcode).FirstOrDefault();
		}

		private string GenerateUrlFriendlyGuid() {
			// A GUID's 16 bytes encode to 24 Base64 characters ending in "==". Taking the first 22
			// drops that padding, and "/" and "+" are swapped for URL-safe "_" and "-".
			return Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Replace("/", "_").Replace("+", "-").Substring(0, 22);
		}
		#endregion File Manager Functions
	}
	/// <summary>
	/// Describes the outcome of a best offer algorithm execution.
	/// </summary>
	public class BestOfferResults {
		/// <summary>
		/// Best Offers as a list of <code>RunningRequestItem</code>
		/// </summary>
		/// <returns>List(of RunningRequestItem)</returns>
		public List<RunningRequestItem> offItems { get; set; }
		/// <summary>
		/// Offer's total cost.
		/// </summary>
		/// <returns>String</returns>
		public string offerTotalCost { get; set; }
		/// <summary>
		/// Offer's participating companies.
		/// </summary>
		/// <returns>String</returns>
		public List<string> companies { get; set; }
		/// <summary>
		/// The lists are not created here, so offItems and companies stay null until a caller
		/// assigns them.
		/// </summary>
		public BestOfferResults() {
		}
	}

#region MGR Process Classes
	/// <summary>
	/// Plain property holder with no logic. QTY and maxCpUOM are strings, while maxCpUOM_num holds
	/// a decimal value.
	/// </summary>
	public class ManagerQuoteItem {
		public string itemCode { get; set; }
		public string itemDescr { get; set; }
		public string itemGroup { get; set; }
		public string itemGroupdescr { get; set; }
		public int product_source_id { get; set; }
		public int UOM { get; set; }
		public string UOMdescr { get; set; }
		public string QTY { get; set; }
		public string maxCpUOM { get; set; }
		public decimal maxCpUOM_num { get; set; }
		public int request_item_id { get; set; }
		public int inclOfferCount { get; set; }
	}
	#endregion MGR Process Classes
}
