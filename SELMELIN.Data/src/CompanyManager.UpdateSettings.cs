/*
 * Persists a company's settings, its logo images and its certification attachments through the
 * shared db context. UpdateCompanySettings loads the company and copies the received basic data,
 * financial info, addresses, certifications, custom certifications and business types onto tracked
 * rows. It adds, changes or removes rows so the stored sets match the received lists, then saves
 * at the end. The image methods turn an uploaded picture into two scaled PNG copies and store them
 * beside the original in one company_image row, which the two getters return as streams. The
 * attachment methods add, update, list, fetch and delete certification attachments, and every
 * failure is logged through ErrorHandler and turned into null or false.
 */
using BarcodeLib;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Web;

namespace SELMELIN.Data
{
    public partial class CompanyManager
    {
        /// <summary>
        /// On success it returns the same compSettings object it received, or null after logging
        /// when any step throws. The addresses and custom certifications inserted below are those
        /// very objects from its lists.
        /// </summary>
        public companySettings UpdateCompanySettings(int companyID, companySettings compSettings)
        {
            try
            {


                company comp = db.company.Find(companyID);

                //update the basic data from the company
                compSettings.updateBasicInfoOfCompany(ref comp);
                // Marking the whole entity Modified makes the final SaveChanges write every mapped
                // column of the company, not only the ones the copy above changed.
                db.Entry(comp).State = System.Data.Entity.EntityState.Modified;

                //Save or Update Company Financial Data
                company_financial_info cfi = db.company_financial_info.Find(companyID);
                // With no financial row yet, the received object itself is inserted under
                // companyID. Its seven text fields are turned from null into empty strings first,
                // while year, employee count, type and revenue class go in as received.
                if (cfi == null)
                {
                    var cfiData = compSettings.company_financial_info;
                    cfiData.company_id = companyID;
                    cfiData.commercial_identifier = cfiData.commercial_identifier == null ? "" : cfiData.commercial_identifier;
                    cfiData.duns_number = cfiData.duns_number == null ? "" : cfiData.duns_number;
                    cfiData.global_location_identifier = cfiData.global_location_identifier == null ? "" : cfiData.global_location_identifier;
                    cfiData.state_tax_identifier = cfiData.state_tax_identifier == null ? "" : cfiData.state_tax_identifier;
                    cfiData.district_tax_identifier = cfiData.district_tax_identifier == null ? "" : cfiData.district_tax_identifier;
                    cfiData.tax_identification_number = cfiData.tax_identification_number == null ? "" : cfiData.tax_identification_number;
                    cfiData.stock_symbol = cfiData.stock_symbol == null ? "" : cfiData.stock_symbol;
                    db.company_financial_info.Add(cfiData);
                }
                else
                {
                    // An existing row is updated field by field with the same null-to-empty rule
                    // for text, so a missing value clears the stored text rather than keeping it.
                    var cfiData = compSettings.company_financial_info;
                    cfi.commercial_identifier = cfiData.commercial_identifier == null ? "" : cfiData.commercial_identifier;
                    cfi.duns_number = cfiData.duns_number == null ? "" : cfiData.duns_number;
                    cfi.global_location_identifier = cfiData.global_location_identifier == null ? "" : cfiData.global_location_identifier;
                    cfi.state_tax_identifier = cfiData.state_tax_identifier == null ? "" : cfiData.state_tax_identifier;
                    cfi.district_tax_identifier = cfiData.district_tax_identifier == null ? "" : cfiData.district_tax_identifier;
                    cfi.tax_identification_number = cfiData.tax_identification_number == null ? "" : cfiData.tax_identification_number;
                    cfi.stock_symbol = cfiData.stock_symbol == null ? "" : cfiData.stock_symbol;
                    cfi.year_founded = cfiData.year_founded;
                    cfi.employee_count = cfiData.employee_count;
                    cfi.company_type = cfiData.company_type;
                    cfi.annual_revenue_class = cfiData.annual_revenue_class;
                }


                //Save and Update Addresses
                var dbAddresses = from o in db.company_addresses
                                  where o.company_id == companyID
                                  select o;
                // ToList takes a snapshot so rows can be removed while looping. A stored address
                // survives only when the received list holds an entry with the same address_id.
                foreach (var dbAddress in dbAddresses.ToList())
                {

                    if (compSettings.companyAddresses.FirstOrDefault(c => c.address_id == dbAddress.address_id) == null)
                    {
                        db.company_addresses.Remove(dbAddress);
                    }

                }
                foreach (var receivedAddress in compSettings.companyAddresses)
                {
                    // An address_id of 0 marks a new address. It is bound to this company and
                    // stamped with the current date and time of day before insertion.
                    if (receivedAddress.address_id == 0)
                    {
                        receivedAddress.company_id = companyID;
                        receivedAddress.create_date = DateTime.Now;
                        receivedAddress.create_time = DateTime.Now.TimeOfDay;
                        db.company_addresses.Add(receivedAddress);
                    }
                    else
                    {
                        // The id is looked up again in the database among this company's
                        // addresses. An id that is not there makes First throw, which the catch
                        // turns into a null result.
                        var dbaddress = dbAddresses.First(c => c.address_id == receivedAddress.address_id);
                        dbaddress.address = receivedAddress.address;
                        dbaddress.postcode = receivedAddress.postcode;
                        dbaddress.city_id = receivedAddress.city_id;
                        dbaddress.state_id = receivedAddress.state_id;
                        dbaddress.country_id = receivedAddress.country_id;
                        dbaddress.description = receivedAddress.description;
                        dbaddress.company_id = companyID;
                    }
                }



                //Save and Update Certifications
                var dbCertifications = from pc in db.company_certification where pc.company_id == companyID select pc;
                foreach (var cert in dbCertifications.ToList())
                {
                    // A stored certification row is kept only when its certification_id appears
                    // among the custom_certification_id values of the received
                    // company_certifications. Otherwise its attachments are deleted first, then
                    // the row.
                    if (!compSettings.company_certifications.Select(c => c.custom_certification_id).Contains(cert.certification_id))
                    {
                        //eliminer purchase certification 
                        foreach (var at in db.company_certification_attachment.Where(at => at.company_id == companyID && at.certification_id == cert.certification_id).ToList())
                        {
                            // Each call looks the attachment up by the login user's company,
                            // removes it and calls SaveChanges on the shared context. Every change
                            // queued above is therefore written at that moment, before the final
                            // save.
                            deleteCertificationAttachment(at.certification_id, at.urlcode, CurrentProfile.LoginUser);
                        }
                        db.company_certification.Remove(cert);
                    }

                }
                foreach (var cert in compSettings.company_certifications)
                {
                    // dbCertifications is a query, so this check runs against the database on each
                    // pass. A received id that is not stored yet gets a new link row for this
                    // company.
                    if (!dbCertifications.Select(p => p.certification_id).Contains(cert.custom_certification_id))
                    {
                        var dbPurcertification = new company_certification();
                        dbPurcertification.company_id = companyID;
                        dbPurcertification.certification_id = cert.custom_certification_id;
                        db.company_certification.Add(dbPurcertification);
                    }

                }

                //Save and Update Custom Certifications
                var dbCustomCertifications = from cc in db.company_custom_certification where cc.company_id == companyID select cc;

                foreach (var cert in dbCustomCertifications)
                {
                    // Custom certifications whose id no longer appears in the received list are
                    // removed.
                    if (!compSettings.company_custom_certifications.Select(c => c.custom_certification_id).Contains(cert.custom_certification_id))
                    {
                        db.company_custom_certification.Remove(cert);
                    }
                }

                foreach (var cert in compSettings.company_custom_certifications)
                {
                    // A received custom certification with a stored id has its title, description
                    // and active flag copied onto the tracked row. Any other is inserted as
                    // received, bound to companyID.
                    if (dbCustomCertifications.Select(c => c.custom_certification_id).Contains(cert.custom_certification_id))
                    {
                        var dbEquipmentType = dbCustomCertifications.Where(c => c.custom_certification_id == cert.custom_certification_id).FirstOrDefault();
                        dbEquipmentType.title = cert.title;
                        dbEquipmentType.description = cert.description;
                        dbEquipmentType.active = cert.active;
                    }
                    else
                    {
                        cert.company_id = companyID;
                        db.company_custom_certification.Add(cert);
                    }
                }




                //Save and Update Business Types
                var dbBusinesstypes = from bt in db.company_business_type where bt.company_id == companyID select bt;


                // Business types follow the same sync rule. Stored ids missing from the received
                // list are removed, and received ids not stored are added as new link rows.
                foreach (var cert in dbBusinesstypes.ToList())
                {
                    if (!compSettings.company_business_types.Select(bt=>bt.business_type_id).Contains(cert.business_type_id))
                    {
                        var dbbt = dbBusinesstypes.Where(bt => bt.business_type_id == cert.business_type_id).FirstOrDefault();
                        db.company_business_type.Remove(dbbt);
                    }
                }

                foreach (var cert in compSettings.company_business_types)
                {
                    if (!dbBusinesstypes.Select(bt => bt.business_type_id).Contains(cert.business_type_id))
                    {
                        var dbbt = new company_business_type();
                        dbbt.business_type_id = cert.business_type_id;
                        dbbt.company_id = companyID;
                        db.company_business_type.Add(dbbt);
                    }
                }


                // One save commits the remaining company, financial, address, certification,
                // custom certification and business type changes together, apart from anything
                // already written by attachment deletions.
                db.SaveChanges();


                return compSettings;

            }
            catch (Exception ex)
            {
                // Only the exception message is logged, tagged with the method name and the
                // company id.
                ErrorHandler.ErrorLog(ex.Message, "Data:companyManager:UpdateCompanySettings", companyID.ToString());
                return null;
            }
        }

        //Methods on Images
        #region Images
        public System.IO.Stream GetCompanyThumbnailByID(int companyID)
        {
            try
            {

                // Only the first company_image row of the company is read. Without one, the method
                // falls through and returns null.
                var image = (from i in db.company_image
                             where i.company_id == companyID
                             select i).FirstOrDefault();


                if (image != null)
                {
                    System.IO.MemoryStream _Result = new System.IO.MemoryStream();
                    // The stored bytes are copied into a fresh memory stream, which is rewound to
                    // position 0 so the caller reads from the start.
                    _Result.Write(image.image_thumbnail, 0, image.image_thumbnail.Length);
                    _Result.Position = 0;
                    return _Result;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:companyManager:GetCompanyThumbnailByID", companyID.ToString());

            }
            return null;

        }

        public System.IO.Stream GetCompanyIconByID(int companyID)
        {
            try
            {
                var image = (from i in db.company_image
                             where i.company_id == companyID
                             select i).FirstOrDefault();

                // The icon getter returns the stored image_icon bytes the same way, but without an
                // image row it falls back to a default picture file.
                if (image != null)
                {
                    System.IO.MemoryStream _Result = new System.IO.MemoryStream();
                    _Result.Write(image.image_icon, 0, image.image_icon.Length);
                    _Result.Position = 0;
                    return _Result;
                }

                //return empty image
                System.IO.FileStream emptyImage = new System.IO.FileStream(
                    AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_company_icon.jpg", System.IO.FileMode.Open, System.IO.FileAccess.Read);

                // The default picture is opened read-only from the application base directory and
                // handed over as an open FileStream the caller must close. A missing file throws,
                // and the method returns null after logging.
                return emptyImage;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:companyManager:GetCompanyIconByID", companyID.ToString());
                return null;
            }

        }

        public bool SaveCompanyLogoPicture(int companyID, System.IO.Stream instream)
        {
            try
            {
                // The stream is rewound before decoding because a caller may already have read it.
                // It is rewound again later to copy the original bytes.
                instream.Position = 0;


                // Data that is not a readable picture makes FromStream throw, which ends in a
                // false result.
                System.Drawing.Image fullImage = System.Drawing.Image.FromStream(instream);
                decimal rowDivider;
                decimal thumbDivider;

                // Pictures taller than a third of their width are sized by height. Example: 400
                // wide by 200 high gives 600 > 400, so the row divider is 2 and the thumb divider
                // 200/30, yielding 200x100 and 60x30 pictures.
                if ((fullImage.Height * 3) > fullImage.Width)
                {//10 x 30
                    rowDivider = fullImage.Height / 100m;
                    thumbDivider = fullImage.Height / 30m;
                }
                else
                {//30 x 10
                    // Wider pictures are sized by width. Example: 600 wide by 100 high gives 300,
                    // not above 600, so the dividers are 2 and 600/90, yielding 300x50 and 90x15.
                    rowDivider = fullImage.Width / 300m;
                    thumbDivider = fullImage.Width / 90m;
                }

                // The factor is computed in decimal and applied to both sides, so the aspect
                // ratio is kept. Images smaller than the target are never enlarged because
                // the divider is at least 1.
                if (rowDivider < 1) { rowDivider = 1; }
                if (thumbDivider < 1) { thumbDivider = 1; }

                // Convert.ToInt32 on a decimal rounds to the nearest integer, with halves going to
                // even, so each side lands within half a pixel of the exact scale.
                int rowH = Convert.ToInt32(fullImage.Height / rowDivider);
                int rowW = Convert.ToInt32(fullImage.Width / rowDivider);
                int thumbH = Convert.ToInt32(fullImage.Height / thumbDivider);
                int thumbW = Convert.ToInt32(fullImage.Width / thumbDivider);

                // The larger, row-sized picture is stored below as image_thumbnail and the smaller
                // one as image_icon, which is what the two getters read back.
                System.Drawing.Image ICON = fullImage.GetThumbnailImage(rowW, rowH, null, IntPtr.Zero);
                System.Drawing.Image THUMBNAIL = fullImage.GetThumbnailImage(thumbW, thumbH, null, IntPtr.Zero);




                System.IO.MemoryStream imMemstream = new System.IO.MemoryStream();
                System.IO.MemoryStream imthumbMemstream = new System.IO.MemoryStream();
                // Both scaled copies are encoded as PNG whatever the upload's format, while the
                // original upload is stored byte for byte.
                ICON.Save(imMemstream, System.Drawing.Imaging.ImageFormat.Png);
                THUMBNAIL.Save(imthumbMemstream, System.Drawing.Imaging.ImageFormat.Png);


                //create imagefiles (for db)
                Byte[] imagefull = new Byte[instream.Length];
                Byte[] imagemedium = new Byte[imMemstream.Length];
                Byte[] imagethumb = new Byte[imthumbMemstream.Length];

                instream.Position = 0;
                imMemstream.Position = 0;
                imthumbMemstream.Position = 0;
                instream.Read(imagefull, 0, Convert.ToInt32(instream.Length));
                imMemstream.Read(imagemedium, 0, Convert.ToInt32(imMemstream.Length));
                imthumbMemstream.Read(imagethumb, 0, Convert.ToInt32(imthumbMemstream.Length));

                var image = (from i in db.company_image
                             where i.company_id == companyID
                             select i).FirstOrDefault();

                // A company keeps one image row. An existing row has all three byte arrays
                // replaced, otherwise a new row is inserted.
                if (image != null)
                {
                    image.image = imagefull;
                    image.image_thumbnail = imagemedium;
                    image.image_icon = imagethumb;
                }
                else
                {
                    company_image cimage = new company_image()
                    {
                        image = imagefull,
                        image_thumbnail = imagemedium,
                        image_icon = imagethumb,
                        company_id = companyID
                    };
                    db.company_image.Add(cimage);
                }

                db.SaveChanges();

                return true;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:companyManager:SaveCompanyLogoPicture", companyID.ToString());
                return false;
            }
        }

        #endregion

        #region Certification Attachments

        public company_certification_attachment addCertificationAttachment(
            int certificationID,
            company_certification_file upFile,
            LoginInfo loginUser)
        {
            try
            {
                //Insert a new attachment
                company_certification_attachment newAttachment = new company_certification_attachment();
                // The company and user names come from the login user, and the file name,
                // extension, urlcode and version come from the uploaded file record. The row
                // starts active, with its create and last-update stamps set to now.
                newAttachment.active = true;
                newAttachment.certification_id = certificationID;
                newAttachment.company_id = loginUser.company;
                newAttachment.file_id = upFile.file_id;
                newAttachment.create_user = loginUser.username;
                newAttachment.last_user = loginUser.username;

                newAttachment.filename = upFile.filename;
                newAttachment.extension = upFile.extension;
                newAttachment.urlcode = upFile.urlcode;
                newAttachment.version = upFile.version;
                newAttachment.create_date = DateTime.Now;
                newAttachment.create_time = DateTime.Now.TimeOfDay;
                newAttachment.last_update = DateTime.Now;
                newAttachment.last_time = DateTime.Now.TimeOfDay;

                db.company_certification_attachment.Add(newAttachment);
                // The insert is saved at once, so the returned entity is the row just written.
                db.SaveChanges();

                return newAttachment;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:companyManager:addCertificationAttachment", "");
                return null;
            }
        }

        public company_certification_attachment updateCertificationAttachment(
            int certificationID,
            company_certification_file upFile,
            string urlcode,
            LoginInfo loginUser)
        {
            try
            {
                // The row is matched by the login user's company, the certification and the old
                // urlcode, with no active filter, so an inactive attachment is made active again.
                // With no match, the first assignment throws and null is returned.
                var update = (from cca in db.company_certification_attachment
                              where cca.company_id == loginUser.company
                              && cca.certification_id == certificationID
                              && cca.urlcode == urlcode
                              select cca).FirstOrDefault();

                update.active = true;
                update.certification_id = certificationID;
                update.company_id = loginUser.company;
                update.file_id = upFile.file_id;
                update.last_user = loginUser.username;

                update.filename = upFile.filename;
                update.extension = upFile.extension;
                // The urlcode is replaced by the uploaded file's code, so later lookups of this
                // attachment must use the new code.
                update.urlcode = upFile.urlcode;
                update.version = upFile.version;
                update.last_update = DateTime.Now;
                update.last_time = DateTime.Now.TimeOfDay;

                db.SaveChanges();

                return update;


            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:companyManager:updateCertificationAttachment", "");
                return null;
            }
        }

        
        public List<company_certification_attachment> getMyCompanyCertificationAttachments(LoginInfo loginUser)
        {
            try
            {
                // This delegates with the login user's company. The called method catches and logs
                // its own failures and returns null.
                return getCompanyCertificationAttachments(loginUser.company);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:companyManager:getCompanyCertificationAttachments", loginUser.company.ToString());
                return null;
            }
        }
        
        public List<company_certification_attachment> getCompanyCertificationAttachments(int companyID)
        {
            try
            {
                // Only active attachments are listed. The single & acts as a plain AND in the
                // translated query.
                return db.company_certification_attachment
                    .Where(a => a.company_id == companyID & a.active == true)
                    .ToList();


            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:companyManager:getCompanyCertificationAttachments", companyID.ToString());
                return null;
            }
        }

        public company_certification_attachment getCertificationAttachment(int certification_id,  string urlcode, LoginInfo loginUser)
        {
            try
            {
                // It returns the active attachment for the login user's company, the certification
                // and the urlcode, or null when none matches.
                return db.company_certification_attachment
                    .Where(a => a.company_id == loginUser.company & a.certification_id == certification_id &a.urlcode == urlcode && a.active == true)
                    .FirstOrDefault();


            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:companyManager:getCertificationAttachment", urlcode);
                return null;
            }
        }

        public bool deleteCertificationAttachment(int certification_id, string urlcode, LoginInfo loginUser)
        {
            try
            {
                // Only an active match is deleted, and it is removed outright rather than flagged
                // inactive. With no match, Remove receives null and throws, and the method returns
                // false after logging.
                var delCard = db.company_certification_attachment
                    .Where(a => a.company_id == loginUser.company & a.certification_id == certification_id & a.urlcode == urlcode && a.active == true)
                    .FirstOrDefault();

                db.company_certification_attachment.Remove(delCard);
                db.SaveChanges();

                return true;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:companyManager:deleteCertificationAttachment", urlcode);
                return false;
            }
        }

        #endregion
    }

}
