using System;
using System.Linq;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Binarytree.Data.Mapping;
using System.Data;
using SELMELIN.POCOs.Knockout;
using System.Web.Configuration;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Contains the attachment info of the questionnaire question.
    /// </summary>
    public class QuestionnaireQuestionAnswerAttachment
    {
        /// <summary>
        /// Gets or sets the questionnaire_question_answer_attachment_id.
        /// </summary>
        /// <value>
        /// The questionnaire_question_answer_attachment_id.
        /// </value>
        public int questionnaire_question_answer_attachment_id { get; set; }
        /// <summary>
        /// Gets or sets the questionnaire_answer_id.
        /// </summary>
        /// <value>
        /// The questionnaire_answer_id.
        /// </value>
        public int questionnaire_answer_id { get; set; }
        /// <summary>
        /// Gets or sets the questionnaire_question_answer_id.
        /// </summary>
        /// <value>
        /// The questionnaire_question_answer_id .
        /// </value>
        public int questionnaire_question_answer_id { get; set; }
        /// <summary>
        /// Gets or sets the questionnaire_question_id.
        /// </summary>
        /// <value>
        /// The questionnaire_question_id .
        /// </value>
        public int questionnaire_question_id { get; set; }
        /// <summary>
        /// Gets or sets the questionnaire_id.
        /// </summary>
        /// <value>
        /// The questionnaire_id .
        /// </value>
        public int questionnaire_id { get; set; }
        /// <summary>
        /// Gets or sets the questionnaire_question_description.
        /// </summary>
        /// <value>
        /// The questionnaire_question_description .
        /// </value>
        public string questionnaire_question_description { get; set; }
        /// <summary>
        /// Gets or sets the file_type.
        /// </summary>
        /// <value>
        /// The file_type .
        /// </value>
        public string file_type { get; set; }
        /// <summary>
        /// Gets or sets the file_name.
        /// </summary>
        /// <value>
        /// The file_name .
        /// </value>
        public string file_name { get; set; }
        /// <summary>
        /// Gets or sets the file_size.
        /// </summary>
        /// <value>
        /// The file_size .
        /// </value>
        public int file_size { get; set; }
        /// <summary>
        /// Gets or sets the file_data.
        /// </summary>
        /// <value>
        /// The file_data .
        /// </value>
        public string file_data { get; set; }
        /// <summary>
        /// Gets or sets the thumb_data.
        /// </summary>
        /// <value>
        /// The thumb_data .
        /// </value>
        public string thumb_data { get; set; }
        /// <summary>
        /// Gets or sets the create_user.
        /// </summary>
        /// <value>
        /// The create_user .
        /// </value>
        public int create_user { get; set; }
        /// <summary>
        /// Gets or sets the create_date.
        /// </summary>
        /// <value>
        /// The create_date .
        /// </value>
        public DateTime create_date { get; set; }
        /// <summary>
        /// Gets or sets the last_user.
        /// </summary>
        /// <value>
        /// The last_user .
        /// </value>
        public int last_user { get; set; }
        /// <summary>
        /// Gets or sets the last_update.
        /// </summary>
        /// <value>
        /// The last_update .
        /// </value>
        public DateTime last_update { get; set; }
        /// <summary>
        /// Gets or sets the company_id.
        /// </summary>
        /// <value>
        /// The company_id .
        /// </value>
        public int company_id { get; set; }
        /// <summary>
        /// Gets or sets the questionnaire_title.
        /// </summary>
        /// <value>
        /// The questionnaire_title .
        /// </value>
        public string questionnaire_title { get; set; }
        /// <summary>
        /// Gets or sets the data_image.
        /// </summary>
        /// <value>
        /// The data_image .
        /// </value>
        public byte[] data_image { get; set; }

        /// <summary>
        /// Gets or sets the store_description.
        /// </summary>
        /// <value>
        /// The store_description .
        /// </value>
        public string store_description { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="QuestionnaireQuestionAnswerAttachment"/> class.
        /// </summary>
        public QuestionnaireQuestionAnswerAttachment() { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QuestionnaireQuestionAnswerAttachment"/> class.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="questQuestionAnswerID">The quest question answer identifier.</param>
        public QuestionnaireQuestionAnswerAttachment(HttpPostedFile file, int questQuestionAnswerID)
        {
            // The uploaded file sets only the answer link, the file name and data_image.
            // file_type, file_size, the other ids, the company and the audit fields stay at their
            // defaults and must be set by the caller before saving.
            questionnaire_question_answer_id = questQuestionAnswerID;
            

            // HttpPostedFile.FileName is the name as sent by the client, which some browsers send
            // with a full client path.
            this.file_name = file.FileName;
            // Disposing the BinaryReader also closes file.InputStream, so the posted stream cannot
            // be read again after this constructor.
            using (System.IO.BinaryReader br = new System.IO.BinaryReader(file.InputStream))
            {
                // Exactly ContentLength bytes are requested. ReadBytes returns fewer if the stream
                // ends early, and an empty upload gives an empty array.
                data_image = br.ReadBytes(file.ContentLength);
            }

        }
    }

    /// <summary>
    /// Mapping for questionnaire_question
    /// </summary>
    public class QuestionnaireQuestionAnswerAttachmentMap : EntityMap<QuestionnaireQuestionAnswerAttachment>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuestionnaireQuestionAnswerAttachmentMap"/> class.
        /// </summary>
        public QuestionnaireQuestionAnswerAttachmentMap()
        {
            // declare our table name for this entity
            EntityName = "questionnaire_question_answer_attachment";

            // declare our properties and the corresponding column they are mapped to
            Map(f => f.questionnaire_question_answer_attachment_id).Column("questionnaire_question_answer_attachment_id").Key().ReadOnly().OrderBy();
            // This full map binds every payload column, data_image, file_data and thumb_data, so
            // loading through it reads all stored content of a row.
            Map(f => f.questionnaire_question_answer_id).Column("questionnaire_question_answer_id");
            Map(f => f.questionnaire_answer_id).Column("questionnaire_answer_id");
            Map(f => f.questionnaire_question_id).Column("questionnaire_question_id");
            Map(f => f.questionnaire_id).Column("questionnaire_id");
            Map(f => f.company_id).Column("company_id");
            // questionnaire_question_description and questionnaire_title are not columns of this
            // table and stay ignored so saving does not try to write them.
            Map(f => f.questionnaire_question_description).Ignore();
            Map(f => f.questionnaire_title).Ignore();
            Map(f => f.data_image).Column("data_image");
            Map(f => f.file_data).Column("file_data");
            Map(f => f.file_type).Column("file_type");
            Map(f => f.thumb_data).Column("thumb_data");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.file_name).Column("file_name");
            // store_description is a column here but is not in the thumbnail or file maps, so it
            // is only available through this full entity.
            Map(f => f.store_description).Column("store_description");
            AutoMap();
        }

        
    }

    /// <summary>
    /// Knockout extensions for QuestionnaireQuestionAnswerAttachment model.
    /// </summary>
    public class QuestionnaireQuestionAnswerAttachmentKo : KoObject<QuestionnaireQuestionAnswerAttachment>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="QuestionnaireQuestionAnswerAttachmentKo"/> class.
        /// </summary>
        public QuestionnaireQuestionAnswerAttachmentKo()
        {
            // set our entity type name
            ObjectName = "QuestionnaireQuestionAnswerAttachment";
            // No extra observables are declared, so everything comes from AutoMap.
            AutoMap();
        }
        #endregion

    }

    /// <summary>
    /// Global Thumb attachment implementation (we use this because we don't want to waste-time loading the full question field data in the grid.
    /// </summary>
    public class QuestionnaireQuestionAnswerAttachmentThumb
    {
        /// <summary>
        /// Gets or sets the questionnaire_question_answer_attachment_id.
        /// </summary>
        /// <value>
        /// The questionnaire_question_answer_attachment_id.
        /// </value>
        public int questionnaire_question_answer_attachment_id { get; set; }
        /// <summary>
        /// Gets or sets the questionnaire_answer_id.
        /// </summary>
        /// <value>
        /// The questionnaire_answer_id.
        /// </value>
        public int questionnaire_answer_id { get; set; }
        /// <summary>
        /// Gets or sets the questionnaire_question_answer_id.
        /// </summary>
        /// <value>
        /// The questionnaire_question_answer_id .
        /// </value>
        public int questionnaire_question_answer_id { get; set; }
        /// <summary>
        /// Gets or sets the questionnaire_question_id.
        /// </summary>
        /// <value>
        /// The questionnaire_question_id .
        /// </value>
        public int questionnaire_question_id { get; set; }
        /// <summary>
        /// Gets or sets the questionnaire_id.
        /// </summary>
        /// <value>
        /// The questionnaire_id .
        /// </value>
        public int questionnaire_id { get; set; }
        /// <summary>
        /// Gets or sets the file_type.
        /// </summary>
        /// <value>
        /// The file_type .
        /// </value>
        public string file_type { get; set; }
        /// <summary>
        /// Gets or sets the file_name.
        /// </summary>
        /// <value>
        /// The file_name .
        /// </value>
        public string file_name { get; set; }
        /// <summary>
        /// Gets or sets the file_size.
        /// </summary>
        /// <value>
        /// The file_size .
        /// </value>
        public int file_size { get; set; }
        /// <summary>
        /// Gets or sets the thumb_data.
        /// </summary>
        /// <value>
        /// The thumb_data .
        /// </value>
        public string thumb_data { get; set; }
        /// <summary>
        /// Gets or sets the create_user.
        /// </summary>
        /// <value>
        /// The create_user .
        /// </value>
        public int create_user { get; set; }
        /// <summary>
        /// Gets or sets the create_date.
        /// </summary>
        /// <value>
        /// The create_date .
        /// </value>
        public DateTime create_date { get; set; }
        /// <summary>
        /// Gets or sets the last_user.
        /// </summary>
        /// <value>
        /// The last_user .
        /// </value>
        public int last_user { get; set; }
        /// <summary>
        /// Gets or sets the last_update.
        /// </summary>
        /// <value>
        /// The last_update .
        /// </value>
        public DateTime last_update { get; set; }
        /// <summary>
        /// Gets or sets the company_id.
        /// </summary>
        /// <value>
        /// The company_id .
        /// </value>
        public int company_id { get; set; }
        /// <summary>
        /// Gets or sets the data_image.
        /// </summary>
        /// <value>
        /// The data_image .
        /// </value>
        public byte[] data_image { get; set; }
    }

    /// <summary>
    /// Mapping for questionnaire_question -- This is a fake/dummy object that allows us to extract the thumbnails without loading
    /// all the blob data.
    /// </summary>
    public class QuestionnaireQuestionAnswerAttachmentThumbMap : EntityMap<QuestionnaireQuestionAnswerAttachmentThumb>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuestionnaireQuestionAnswerAttachmentThumbMap"/> class.
        /// </summary>
        public QuestionnaireQuestionAnswerAttachmentThumbMap()
        {
            // declare our table name for this entity
            EntityName = "questionnaire_question_answer_attachment";

            // declare our properties and the corresponding column they are mapped to
            Map(f => f.questionnaire_question_answer_attachment_id).Column("questionnaire_question_answer_attachment_id").Key().ReadOnly().OrderBy();
            // This map reads the same table as the full attachment entity but leaves out
            // file_data. Adding file_data here would make thumbnail listings load that content
            // too. data_image is still mapped below.
            Map(f => f.questionnaire_question_answer_id).Column("questionnaire_question_answer_id");
            Map(f => f.questionnaire_answer_id).Column("questionnaire_answer_id");
            Map(f => f.questionnaire_question_id).Column("questionnaire_question_id");
            Map(f => f.questionnaire_id).Column("questionnaire_id");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.file_name).Column("file_name");
            Map(f => f.file_type).Column("file_type");
            // thumb_data is the only content column besides data_image in this view.
            Map(f => f.thumb_data).Column("thumb_data");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            // data_image is mapped here although it holds the uploaded bytes, so rows read through
            // this map still carry them.
            Map(f => f.data_image).Column("data_image");
            AutoMap();
        }

        
    }

    /// <summary>
    /// Global file implementation (we use this because we don't want to waste-time loading the full question field data in the grid.
    /// </summary>
    public class QuestionnaireQuestionAnswerAttachmentFile
    {
        /// <summary>
        /// Gets or sets the questionnaire_question_answer_attachment_id.
        /// </summary>
        /// <value>
        /// The questionnaire_question_answer_attachment_id.
        /// </value>
        public int questionnaire_question_answer_attachment_id { get; set; }
        /// <summary>
        /// Gets or sets the questionnaire_answer_id.
        /// </summary>
        /// <value>
        /// The questionnaire_answer_id.
        /// </value>
        public int questionnaire_answer_id { get; set; }
        /// <summary>
        /// Gets or sets the questionnaire_question_answer_id.
        /// </summary>
        /// <value>
        /// The questionnaire_question_answer_id .
        /// </value>
        public int questionnaire_question_answer_id { get; set; }
        /// <summary>
        /// Gets or sets the questionnaire_question_id.
        /// </summary>
        /// <value>
        /// The questionnaire_question_id .
        /// </value>
        public int questionnaire_question_id { get; set; }
        /// <summary>
        /// Gets or sets the questionnaire_id.
        /// </summary>
        /// <value>
        /// The questionnaire_id .
        /// </value>
        public int questionnaire_id { get; set; }
        /// <summary>
        /// Gets or sets the data_image.
        /// </summary>
        /// <value>
        /// The data_image .
        /// </value>
        public byte[] data_image { get; set; }
        /// <summary>
        /// Gets or sets the file_type.
        /// </summary>
        /// <value>
        /// The file_type .
        /// </value>
        public string file_type { get; set; }
        /// <summary>
        /// Gets or sets the file_name.
        /// </summary>
        /// <value>
        /// The file_name .
        /// </value>
        public string file_name { get; set; }
        /// <summary>
        /// Gets or sets the file_size.
        /// </summary>
        /// <value>
        /// The file_size .
        /// </value>
        public int file_size { get; set; }
        /// <summary>
        /// Gets or sets the file_data.
        /// </summary>
        /// <value>
        /// The file_data .
        /// </value>
        public string file_data { get; set; }
        /// <summary>
        /// Gets or sets the create_user.
        /// </summary>
        /// <value>
        /// The create_user .
        /// </value>
        public int create_user { get; set; }
        /// <summary>
        /// Gets or sets the create_date.
        /// </summary>
        /// <value>
        /// The create_date .
        /// </value>
        public DateTime create_date { get; set; }
        /// <summary>
        /// Gets or sets the last_user.
        /// </summary>
        /// <value>
        /// The last_user .
        /// </value>
        public int last_user { get; set; }
        /// <summary>
        /// Gets or sets the last_update.
        /// </summary>
        /// <value>
        /// The last_update .
        /// </value>
        public DateTime last_update { get; set; }
        /// <summary>
        /// Gets or sets the company_id.
        /// </summary>
        /// <value>
        /// The company_id .
        /// </value>
        public int company_id { get; set; }
    }

    /// <summary>
    /// Mapping for Global Attachment -- This is a fake/dummy object that allows us to extract the file data without loading
    /// the thumbnails.
    /// </summary>
    public class QuestionnaireQuestionAnswerAttachmentFileMap : EntityMap<QuestionnaireQuestionAnswerAttachmentFile>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuestionnaireQuestionAnswerAttachmentFileMap"/> class.
        /// </summary>
        public QuestionnaireQuestionAnswerAttachmentFileMap()
        {
            // declare our table name for this entity
            EntityName = "questionnaire_question_answer_attachment";

            // declare our properties and the corresponding column they are mapped to
            Map(f => f.questionnaire_question_answer_attachment_id).Column("questionnaire_question_answer_attachment_id").Key().ReadOnly().OrderBy();
            // This map targets the same table and leaves out thumb_data, so file downloads do not
            // load thumbnails. Saving through this map writes only the columns listed here.
            Map(f => f.questionnaire_question_answer_id).Column("questionnaire_question_answer_id");
            Map(f => f.questionnaire_answer_id).Column("questionnaire_answer_id");
            Map(f => f.questionnaire_question_id).Column("questionnaire_question_id");
            Map(f => f.questionnaire_id).Column("questionnaire_id");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.file_type).Column("file_type");
            Map(f => f.file_name).Column("file_name");
            // file_data and data_image together hold the file content for this view.
            Map(f => f.file_data).Column("file_data");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.data_image).Column("data_image");
            AutoMap();
        }

        
    }

}
