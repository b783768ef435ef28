/*
 * Holds two unrelated support operations. One looks up QR code records by store id through the
 * Binarytree SQL layer and, when a match exists, deletes the store info record with that id. The
 * other builds an SmtpClient from the settings in an SmtpTestingPoco and sends a single message.
 * It returns true on success or the exception text on any failure, so its result is either a bool
 * or a string.
 */
using BarcodeLib;
using Binarytree.Data.Configuration;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Support;
using System;
using SELMELIN.Data.Data_Helpers;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Web;
using Binarytree.Data;

namespace SELMELIN.Data.Management
{
    public class SupportManager
    {
        #region QRCODE
        public Boolean DeleteQRCode(POCOs.QuickResponseCode qrCode, LoginInfo LoginUser)
        {
            PagingQuery Pq = new PagingQuery();
            // Filters on store_info_id equal to the QR code's store id and reads only the first
            // page of up to ten rows; only the first row is used below.
            PagingExtender pagingExt = new PagingExtender()
            {
                totalPages = 1,
                totalRows = 1,
                filter = new List<FilterNode> { new FilterNode("", "", "", "") { key = "store_info_id", mark = "equals", value = qrCode.store_info_id.ToString() } },
                sort = new List<SortNode>(),
                quickFilter = new List<FilterNode>(),
                pageIndex = 0,
                pageSize = 10
            };

            dynamic qrcodes = new ExpandoObject();

            using (Binarytree.Data.SQLExecute NC = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                qrcodes = NC.Select<POCOs.QuickResponseCode>(pagingExt.GetExtender<POCOs.QuickResponseCode>(dbType.NPGSQL), false);

                if (qrcodes != null && qrcodes.Count > 0)
                {
                    SystemStoreInfo systemStoreInfo = new SystemStoreInfo();
                    // The delete targets the SystemStoreInfo row keyed by the matched store id,
                    // not the QR code row itself; only the key is set on the object passed to
                    // Delete.
                    systemStoreInfo.store_info_id = qrcodes[0].store_info_id;

                    var currentStoreInfo = systemStoreInfo;
                    NC.Delete<SystemStoreInfo>(currentStoreInfo);
                    return true;
                }

            }
            // No matching QR code means nothing is deleted and false is returned.
            return false;
        }
        #endregion

        #region "SMTP Tester"
        public Object testSMTP(SmtpTestingPoco testingObj)
        {
            try
            {
                SmtpClient objMailClient;
                // An empty port keeps the client's default port; a non-numeric one makes int.Parse
                // throw, and the catch turns that into the returned message.
                if (string.IsNullOrEmpty(testingObj.smPort))
                {
                    objMailClient = new SmtpClient(testingObj.smHost);
                }
                else
                {
                    objMailClient = new SmtpClient(testingObj.smHost, int.Parse(testingObj.smPort));
                }

                // Zero counts as not set and leaves the client's default timeout in place.
                if (testingObj.smTimeOut != 0)
                {
                    objMailClient.Timeout = testingObj.smTimeOut;
                }

                objMailClient.EnableSsl = testingObj.smUseSSL;

                if (testingObj.smUseDefCreds)
                {
                    objMailClient.UseDefaultCredentials = true;
                }
                else
                {
                    if (string.IsNullOrEmpty(testingObj.smDomain))
                    {
                        objMailClient.UseDefaultCredentials = false;
                        objMailClient.Credentials = new NetworkCredential(testingObj.smUsername, testingObj.smPassword);
                    }
                    else
                    {
                        objMailClient.UseDefaultCredentials = false;
                        objMailClient.Credentials = new NetworkCredential(testingObj.smUsername, testingObj.smPassword, testingObj.smDomain);
                    }
                }

                if (!string.IsNullOrEmpty(testingObj.smDelFormat))
                {
                    // Any non-empty value other than exactly "International" selects SevenBit; an
                    // empty value leaves the client's default.
                    if (testingObj.smDelFormat == "International")
                    {
                        objMailClient.DeliveryFormat = SmtpDeliveryFormat.International;
                    }
                    else
                    {
                        objMailClient.DeliveryFormat = SmtpDeliveryFormat.SevenBit;
                    }
                }

                if (!string.IsNullOrEmpty(testingObj.smDelMethod))
                {
                    if (testingObj.smDelMethod == "Network")
                    {
                        objMailClient.DeliveryMethod = SmtpDeliveryMethod.Network;
                    }
                    else if (testingObj.smDelMethod == "PickupDirectoryFromIis")
                    {
                        objMailClient.DeliveryMethod = SmtpDeliveryMethod.PickupDirectoryFromIis;
                    }
                    else
                    {
                        // Any other non-empty value, including a misspelled one, falls through to
                        // a specified pickup directory that uses smPickupFolder.
                        objMailClient.PickupDirectoryLocation = testingObj.smPickupFolder;
                        objMailClient.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    }
                }

                if (!string.IsNullOrEmpty(testingObj.smTargetName))
                {
                    // Sets the service provider name used for authentication when extended
                    // protection is in effect; it is left unchanged when empty.
                    objMailClient.TargetName = testingObj.smTargetName;
                }

                // The MailMessage constructor parses mailFrom and mailTo as addresses, so an empty
                // or malformed one throws here and the method returns that error text instead of
                // sending.
                MailMessage msgMail = new MailMessage(testingObj.mailFrom, testingObj.mailTo, testingObj.mailSubject, testingObj.mailBody);

                objMailClient.Send(msgMail);
                return true;

            }
            catch (Exception ex)
            {
                // Because the message string is returned rather than rethrown, callers must check
                // whether the result is true or a string.
                return ex.Message;
            }
        }
        #endregion
    }
}
