using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using SELMELIN.Data.Entity;
using Npgsql;
using SELMELIN.POCOs;
using Xunit;

namespace SELMELIN.Data.Tests
{
    // J16 (questionnaires), through QuestionnaireManager as the web site builds it.
    public class QuestTests
    {
        private static readonly string Db = ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString;

        static int NewCompanyID()
        {
            return 800000000 + new Random(Guid.NewGuid().GetHashCode()).Next(1, 99999999);
        }

        static QuestionnaireInfo NewQuestionnaire(string title, int personID, int storeID)
        {
            var section = new QuestionnaireSection { questionnaire_section_id = -1, title = "Shelf", order_no = 1, ValidationResults = new List<CustomValidationResult>() };
            var question = new QuestionnaireQuestion
            {
                questionnaire_question_id = 0,
                questionnaire_section_id = -1,
                description = "Is the shelf full?",
                question_type = (int)QuestionType.MultipleSingle,
                order_no = 1,
                estimated_completion_seconds = 30,
                Choices = new List<QuestionnaireQuestionChoice>
                {
                    new QuestionnaireQuestionChoice { description = "Yes", order_no = 1 },
                    new QuestionnaireQuestionChoice { description = "No", order_no = 2 }
                }
            };
            return new QuestionnaireInfo
            {
                Header = new Questionnaire { title = title, description = "Weekly shelf check", start_date = DateTime.Today.AddDays(1), completion_days_limit = 7, target = "u_" + personID, target_stores = "s_" + storeID },
                Sections = new List<QuestionnaireSection> { section },
                Details = new List<QuestionnaireQuestion> { question },
                Relations = new List<QuestionnaireRelation>(),
                Resources = new List<QuestionnaireResource>(),
                QuestionGroups = new List<QuestionnaireQuestionGroup>(),
                PointSystemRules = new List<PointSystemRule>()
            };
        }

        // J16: a questionnaire with a section and a question with choices is saved as a draft,
        // read back whole, published (an answer sheet
        // for the targeted person and store), then stopped.
        [Fact]
        public void QuestionnaireManager_SavesReadsPublishesAndStopsQuestionnaire()
        {
            int companyID = NewCompanyID();
            int personID = companyID;
            int storeID = companyID;
            using (var conn = new NpgsqlConnection(Db))
            {
                conn.Open();
                var cmd = new NpgsqlCommand("insert into company_store_users (store_id, company_id, user_id, role_id) values (@s, @c, @u, 1)", conn);
                cmd.Parameters.AddWithValue("s", storeID);
                cmd.Parameters.AddWithValue("c", companyID);
                cmd.Parameters.AddWithValue("u", personID);
                cmd.ExecuteNonQuery();
            }
            string title = "Shelf check " + companyID;
            var manager = new QuestionnaireManager(new ApplicationDbContext());

            var saved = manager.SaveQuestionnaire(NewQuestionnaire(title, personID, storeID), (int)Enums.QuestionnaireStatusDescr.Draft, companyID, personID, "en", "quest");
            Assert.NotNull(saved);
            Assert.True(saved.IsValid);
            int questionnaireID = saved.Header.questionnaire_id;
            Assert.True(questionnaireID > 0);

            var read = manager.GetQuestionnaireInfo(questionnaireID, "en");
            Assert.Equal(title, read.Header.title);
            Assert.Equal((int)Enums.QuestionnaireStatusDescr.Draft, read.Header.status);
            Assert.Equal(companyID, read.Header.company_id);
            var section = Assert.Single(read.Sections);
            Assert.Equal("Shelf", section.title);
            var question = Assert.Single(read.Details);
            Assert.Equal("Is the shelf full?", question.description);
            Assert.Equal(section.questionnaire_section_id, question.questionnaire_section_id);
            Assert.Equal(new[] { "Yes", "No" }, question.Choices.OrderBy(c => c.order_no).Select(c => c.description).ToArray());

            var published = manager.PublishQuestionnaire(questionnaireID, "en", "quest");
            Assert.NotNull(published);
            var header = manager.GetQuestionnaireInfo(questionnaireID, "en").Header;
            Assert.Equal((int)Enums.QuestionnaireStatusDescr.Published, header.status);
            Assert.NotNull(header.release_date);
            var sheet = Assert.Single(manager.GetQuestionnaireAnswers(companyID, personID, storeID));
            Assert.Equal(questionnaireID, sheet.questionnaire_id);

            var stopped = manager.StopQuestionnaire(questionnaireID, "en", "quest", "season over");
            Assert.NotNull(stopped);
            header = manager.GetQuestionnaireInfo(questionnaireID, "en").Header;
            Assert.Equal((int)Enums.QuestionnaireStatusDescr.Closed, header.status);
            Assert.Equal("season over", header.reason_finished);
        }
    }
}
