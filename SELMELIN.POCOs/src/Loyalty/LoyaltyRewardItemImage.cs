/*
 * Image attached to a reward item, keyed by reward_item_id, holding raw bytes, a file name and an
 * extension along with creation audit data. The parameterless constructor starts with an empty
 * byte array and an empty extension. The upload constructor reads a posted file's stream into
 * image_data.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.Web;

namespace SELMELIN.POCOs.Loyalty
{
    public class LoyaltyRewardItemImage : IObjectWithState
    {
        //id
        public int reward_item_id { get; set; }
        public string image_file_name { get; set; }
        public byte[] image_data { get; set; }
        public string image_extension { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int company_id { get; set; }
        #region IObjectWithState
        [IgnoreMap]
        public State State
        {
            get;
            set;
        }
        #endregion

        public LoyaltyRewardItemImage()
        {
            image_data = new byte[0];
            image_extension = String.Empty;
        }

        /// <summary>
        /// Stamps create_date in UTC and keeps the full file name. It leaves image_extension empty,
        /// so any extension stays inside image_file_name.
        /// </summary>
        public LoyaltyRewardItemImage
            (int rewardItemID, int personID, HttpPostedFile file, int companyID)
        {
            this.reward_item_id = rewardItemID;
            this.create_date = DateTime.UtcNow;
            this.create_user = personID;
            this.company_id = companyID;
            this.image_file_name = file.FileName;
            this.image_extension = string.Empty;

            // ReadBytes asks for ContentLength bytes and returns fewer if the stream ends early.
            // Disposing the reader also closes file.InputStream, so the stream can't be read again
            // afterward.
            using (var binaryReader = new System.IO.BinaryReader(file.InputStream))
            {
                this.image_data = binaryReader.ReadBytes(file.ContentLength);
            }
        }

    }
}
