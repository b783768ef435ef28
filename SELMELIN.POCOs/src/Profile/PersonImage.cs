/*
 * Stores a person's picture as three byte arrays, named image, image_thumbnail and image_icon, in
 * the person_image entity, with image_id as the read-only key. profileImage has no map. It carries
 * the image as a string together with a success flag and a messege text.
 */
namespace SELMELIN.POCOs.Profile
{
    using System;
    using Binarytree.Data.Mapping;

    public class PersonImage
    {
        public int image_id { get; set; }
        public byte[] image { get; set; }
        public byte[] image_thumbnail { get; set; }
        public byte[] image_icon { get; set; }
        /// <summary>
        /// The row carries both username and person_id, so either can tie it to a person; nothing
        /// here keeps the two consistent.
        /// </summary>
        public string username { get; set; }
        public int person_id { get; set; }
    }

    public class PersonImageMap : EntityMap<PersonImage>
    {
        public PersonImageMap()
        {
            this.EntityName = "person_image";

            this.Map(f => f.image_id)
                .Column("image_id")
                .Key()
                .ReadOnly();
            this.Map(f => f.image)
                .Column("image");
            this.Map(f => f.image_thumbnail)
                .Column("image_thumbnail");
            this.Map(f => f.image_icon)
                .Column("image_icon");
            this.Map(f => f.username)
                .Column("username");
            this.Map(f => f.person_id)
                .Column("person_id");
            AutoMap();
        }
    }
    public class profileImage
    {
        public string image { get; set; }
        public Boolean success { get; set; }
        public String messege { get; set; }
    }
}
