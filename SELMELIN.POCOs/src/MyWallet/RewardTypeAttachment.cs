/*
 * Builds a stored attachment row from an uploaded HttpPostedFile: it trims the file name to its
 * last backslash-separated segment, takes the extension after the last dot, reads the content into
 * file_data and sets the ids passed by the caller. RewardTypeImage is a separate holder for an
 * attachment id, image text, a message and a success flag.
 */
using System;
using AutoMapper;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet
{
    public class RewardTypeAttachment : IObjectWithState
    {
        [Key]
        public int id { get; set;}
        public int mywallet_reward_type_header_id { get; set;}
        public String file_extension { get; set;}
        public byte[] file_data { get; set;}
        public String file_name { get; set;}
        public DateTime create_date { get; set;}
        public int create_user { get; set;}
        public DateTime last_update { get; set;}
        public int last_user { get; set;}
        public int company_id { get; set;}

        public string image { get; set; }

        [IgnoreMap]
        public State State { get; set; }

        public RewardTypeAttachment()
        { }

        public RewardTypeAttachment(System.Web.HttpPostedFile file, int mywallet_reward_type_header_id, int personID, int companyID, int attachment_id)
        {
            String file_name = file.FileName;
            // Example: FileName "C:\docs\a.png" gives LastIndexOf 7, plus 1 is 8, so file_name
            // becomes "a.png"; with no backslash the sum is 0 and the full name is kept.
            int lastIndexOfBackSlash = file.FileName.LastIndexOf("\\") + 1;
            if (lastIndexOfBackSlash > 0)
            {
                file_name = file.FileName.Substring(lastIndexOfBackSlash, file.FileName.Length - lastIndexOfBackSlash);
            }

            // create_date, last_update and image are not set here, so they stay DateTime.MinValue
            // and null.
            this.id = attachment_id;

            this.mywallet_reward_type_header_id = mywallet_reward_type_header_id;
            // Works on the full FileName: "a.png" yields "png", and a name with no dot yields the
            // whole name.
            this.file_extension = file.FileName.Split('.')[file.FileName.Split('.').Length-1];
            this.file_name = file_name;
            this.create_user = personID;
            this.last_user = personID;
            this.company_id = companyID;

            // Disposing the BinaryReader also closes file.InputStream; ReadBytes returns fewer
            // than ContentLength bytes if the stream ends early.
            using (System.IO.BinaryReader reader = new System.IO.BinaryReader(file.InputStream))
            {
                this.file_data = reader.ReadBytes(file.ContentLength);
            }
        }
    }



    public class RewardTypeImage 
    {
        public int AttachmentId { get; set; }
        public String Image { get; set; }
        public String Message { get; set; }
        public bool Success { get; set; }


        /// <summary>
        /// Leaves Success false and the strings null until they are set.
        /// </summary>
        public RewardTypeImage()
        { }
    }

}
