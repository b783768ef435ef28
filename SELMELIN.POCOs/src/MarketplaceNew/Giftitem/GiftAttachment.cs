/*
 * Holds one uploaded file tied to a gift, along with its bytes, name, extension and audit fields.
 * The upload constructor takes a posted file, drops any folder path the client sent with the name,
 * and uses the text after the last dot as the extension. It then reads the whole request body into
 * file_data. The parameterless constructor leaves every field at its default.
 */
using System;
using BTInfra.Data;
using AutoMapper;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.IO;

namespace SELMELIN.POCOs.MarketplaceNew.Giftitem
{
    public class GiftAttachment : IObjectWithState
    {
        [Key]
        public int id { get; set; }          
        public int gift_id { get; set; }                                                
        public string file_extension { get; set; }                            
        public byte[] file_data { get; set; }                                      
        public string file_name { get; set; }                    
        public int flag { get; set; }                      
        public DateTime create_date { get; set; }                  
        public int create_user { get; set; }                       
        public DateTime last_update { get; set; }                  
        public int last_user { get; set; }                         
        public int company_id { get; set; }

        /// <summary>
        /// Excluded from AutoMapper mappings, so copying to or from other types leaves it
        /// untouched.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public GiftAttachment()
        {
        }
        
        /// <summary>
        /// flag, create_date and last_update are not set here, so they stay 0 and DateTime.MinValue
        /// until a caller fills them.
        /// </summary>
        public GiftAttachment(HttpPostedFile file, int gift_id, int personID, int companyID, int attachment_id)
        {
            String FileName = file.FileName;
            // With no backslash, LastIndexOf returns -1, so lastIndex is 0 and the name is kept
            // whole. For C:\docs\card.png it points just past the last backslash, and the name
            // becomes card.png.
            int lastIndex = file.FileName.LastIndexOf("\\") + 1;
            if (lastIndex > 0)
            {
                FileName = file.FileName.Substring(lastIndex, file.FileName.Length - lastIndex);
            }
            this.id = attachment_id;
            this.gift_id = gift_id;
            // Takes the part after the last dot of the untrimmed name, so gift.v2.jpg gives jpg. A
            // name with no dot yields the whole name.
            this.file_extension = file.FileName.Split('.')[file.FileName.Split('.').Length - 1];
            this.file_name = FileName;
            this.create_user = personID;
            this.last_user = personID;
            this.company_id = companyID;
            // Disposing the BinaryReader also closes the posted file's input stream, so that
            // stream cannot be read again afterwards.
            using (BinaryReader binaryReader = new BinaryReader(file.InputStream))
            {
                // ReadBytes returns fewer bytes than ContentLength if the stream ends early. An
                // empty upload gives an empty array.
                this.file_data = binaryReader.ReadBytes(file.ContentLength);
            }
        }  
    }
}
