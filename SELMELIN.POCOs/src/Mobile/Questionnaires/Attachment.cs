/*
 * Represents an attachment to a question answer sent from the mobile side, and stores it through
 * the Data.ISaveable contract. fix finds the owning Answer and its Header in the shared parent
 * collection by Guid and copies their keys onto this object. save then, for a new row only, loads
 * the named file from the attachments folder into data_image and inserts the row, reloading the
 * fields from what the insert returns. toPoco is the single mapping back to the database type.
 */
using Binarytree.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.IO;

namespace SELMELIN.POCOs.Mobile.Questionnaires {
    public class Attachment : Data.ISaveable {
        public Attachment() { }

        public Attachment(QuestionnaireQuestionAnswerAttachment attachment) {
            init(attachment);
        }

        /// <summary>
        /// Copies a database row onto this object; save reuses it on the value returned by Insert,
        /// so data_id picks up the new key.
        /// </summary>
        private void init(QuestionnaireQuestionAnswerAttachment attachment) {
            data_id = attachment.questionnaire_question_answer_attachment_id;
            answer_id = attachment.questionnaire_question_answer_id;
            file_type = attachment.file_type;
            file_name = attachment.file_name;
            file_size = attachment.file_size;
            create_user = attachment.create_user;
            date_create = attachment.create_date;
            last_user = attachment.last_user;
            date_last = attachment.last_update;
            company_id = attachment.company_id;
        }

        public Guid id { get; set; }

        public Guid parent_id { get; set; }

        public int data_id { get; set; }

        /// <summary>
        /// Filled only by save from the file on disk, and left out of Newtonsoft JSON output, so
        /// file bytes are not part of the serialized object.
        /// </summary>
        [JsonIgnore]
        public byte[] data_image { get; set; }

        public int answer_id { get; set; }

        public string file_type { get; set; }

        public string file_name { get; set; }

        public int file_size { get; set; }

        public int create_user { get; set; }

        public DateTime date_create { get; set; }

        public int last_user { get; set; }

        public DateTime date_last { get; set; }

        public int company_id { get; set; }

        #region Fixes

        [JsonIgnore]
        private const int BUFFER_SIZE = 102400;

        [JsonIgnore]
        public int questionnaire_answer_id { get; set; }

        [JsonIgnore]
        public int questionnaire_question_id { get; set; }

        [JsonIgnore]
        public int questionnaire_id { get; set; }

        [JsonIgnore]
        public int priority { get { return 5; } }

        public Tuple<int, string> save(SQLExecuteTrans execute) {
            try {
                // Only new rows (data_id 0) are handled; an existing attachment is neither re-read
                // nor updated, and its current data_id is returned as is.
                if (data_id == 0) {
                    var folder = Path.GetFullPath(HostingEnvironment.MapPath("~\\attachments\\"));
                    // The trailing separator makes the later prefix test compare whole folder
                    // names, so a sibling folder whose name merely begins with the same text does
                    // not pass.
                    if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        folder += Path.DirectorySeparatorChar;
                    var file = new FileInfo(Path.Combine(folder, file_name));
                    // The resolved full path must stay under the attachments folder, compared
                    // case-insensitively, and the file must exist; otherwise the exception is
                    // caught below and save returns 0 with the message.
                    if (!file.FullName.StartsWith(folder, StringComparison.OrdinalIgnoreCase) || !file.Exists)
                        throw new Exception("Δεν μπόρεσε να ανοίξει το αρχείο προσάρτησης " + file_name);
                    using (var fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read)) {
                        var buffer = new byte[BUFFER_SIZE];
                        var read = 0;
                        var data = new byte[0];
                        // Reads in BUFFER_SIZE chunks and grows data by each read: a 250000-byte
                        // file gives reads of 102400, 102400 and 45200, so data grows to 102400,
                        // 204800 and 250000 bytes, each chunk copied at offset data.Length - read.
                        while ((read = fs.Read(buffer, 0, BUFFER_SIZE)) > 0) {
                            Array.Resize(ref data, data.Length + read);
                            Array.Copy(buffer, 0, data, data.Length - read, read);
                        }
                        data_image = data;
                    }

                    init(execute.Insert(toPoco()));
                }
                return Tuple.Create(data_id, "");
            }
            catch (Exception e) {
                return Tuple.Create(0, e.Message);
            }
        }

        /// <summary>
        /// Walks two levels up: parent_id must match an Answer's id, and that Answer's parent_id
        /// must match a Header's id; a match of another ISaveable type fails the cast. A null or
        /// empty collection, or a missing parent, returns false with a message and leaves the
        /// fields untouched.
        /// </summary>
        public Tuple<bool, string> fix(List<Data.ISaveable> parent_collection) {
            if (parent_collection == null || parent_collection.Count == 0)
                return Tuple.Create(false, "Δεν υπάρχουν δεδομένα για την ιεραρχία των απαντήσεων");

            var answer = (Answer)parent_collection.Where(p => p.id == parent_id).FirstOrDefault();
            if (answer == null)
                return Tuple.Create(false, string.Format("Δεν βρέθηκαν δεδομένα για την απάντηση στην αξία {0}", id));

            var header = (Header)parent_collection.Where(p => p.id == answer.parent_id).FirstOrDefault();
            if (header == null)
                return Tuple.Create(false, string.Format("Δεν βρέθηκαν δεδομένα για την επικεφαλίδα απάντησης στην απάντηση {0}", answer.id));
            date_last = DateTime.Now;

            // These keys come from the Answer's database fields, so they are only non-zero once
            // that Answer has its header_id and data_id filled.
            questionnaire_answer_id = answer.header_id;
            answer_id = answer.data_id;
            questionnaire_question_id = answer.question_id;
            questionnaire_id = header.questionnaire_id;

            return Tuple.Create(true, "");
        }

        /// <summary>
        /// file_data is always an empty string; the file content travels in data_image.
        /// </summary>
        private QuestionnaireQuestionAnswerAttachment toPoco() {
            return new QuestionnaireQuestionAnswerAttachment() {
                questionnaire_question_answer_attachment_id = data_id,
                questionnaire_question_answer_id = answer_id,
                file_type = file_type,
                file_name = file_name,
                file_size = file_size,
                file_data = string.Empty,
                create_user = create_user,
                create_date = date_create,
                last_user = last_user,
                last_update = date_last,
                company_id = company_id,
                questionnaire_answer_id = questionnaire_answer_id,
                questionnaire_question_id = questionnaire_question_id,
                questionnaire_id = questionnaire_id,
                data_image = data_image
            };
        }

        #endregion
    }
}
