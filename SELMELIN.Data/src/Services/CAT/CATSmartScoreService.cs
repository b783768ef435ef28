/*
 * Computes a percentage score for one CAT answer, choosing the formula from the scoring method
 * stored on the answer's CAT setting. CalculateFinalScore is the entry point: it loads the answer,
 * then its setting, and dispatches to the simple, weighted or custom calculation. The simple and
 * weighted paths sum point and max_point over the answer's detail rows. The custom path totals
 * level-wise correct-answer scores, builds a weighted maximum, and maps the total linearly between
 * the setting's thresholds. Data is read through the three repositories set by the constructors.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Services.CAT
{
    public class CATSmartScoreService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private CATSettingRepository catSettingRepo { get; set; }
        private CATAnswerRepository catAnswerRepo { get; set; }
        private CATAnswerDetailsTableRepository catAnswerDetailsTableRepo { get; set; }
        private NotificationService notificationsSrv { get; set; }
        public CATSmartScoreService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            catSettingRepo = new CATSettingRepository(dbconnstr, dbprovider, "id");
            catAnswerRepo = new CATAnswerRepository(dbconnstr, dbprovider, "id");
            catAnswerDetailsTableRepo = new CATAnswerDetailsTableRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        /// <summary>
        /// Same as the four-argument form but without the notification service.
        /// </summary>
        public CATSmartScoreService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            catSettingRepo = new CATSettingRepository(dbconnstr, dbprovider, "id");
            catAnswerRepo = new CATAnswerRepository(dbconnstr, dbprovider, "id");
            catAnswerDetailsTableRepo = new CATAnswerDetailsTableRepository(dbconnstr, dbprovider, "id");
        }
        public CATSmartScoreService(CATSettingRepository catSettingRepo, CATAnswerRepository catAnswerRepo, CATAnswerDetailsTableRepository catAnswerDetailsTableRepo)
        {
            this.catSettingRepo = catSettingRepo;
            this.catAnswerRepo = catAnswerRepo;
            this.catAnswerDetailsTableRepo = catAnswerDetailsTableRepo;
        }
        public decimal CalcuateQuestionScore(int cat_setting_id)
        {
            return 0;
        }
        /// <summary>
        /// Returns 0 when the answer or its setting is not found, or when the scoring method
        /// matches none of the three cases. flag and totalnoofquestion matter only to the custom
        /// method.
        /// </summary>
        public decimal CalculateFinalScore(int cat_answer_id, string flag, int totalnoofquestion)
        {
            decimal finalscore = 0;
            // SingleOrDefault throws if more than one row matches; this method has no catch, so
            // that exception reaches the caller.
            CATAnswer catAnswer = catAnswerRepo.GetData("id = " + cat_answer_id).SingleOrDefault();
            if (catAnswer != null)
            {
                CATSetting catSetting = catSettingRepo.GetCATById(catAnswer.cat_setting_id);
                if (catSetting != null)
                {
                    switch (catSetting.scoring_methods)
                    {
                        case (int)POCOs.Enums.CAT_Scoring_Methods.Simple_Score:
                            finalscore = CalculateSimpleScore(cat_answer_id);
                            break;
                       
                        case (int)POCOs.Enums.CAT_Scoring_Methods.Weighted_Score:
                            finalscore = CalculateWeightedScore(cat_answer_id);
                            break;
                        case (int)POCOs.Enums.CAT_Scoring_Methods.Custom_Score:
                            finalscore = CalculateCustomScore(catSetting, cat_answer_id, catAnswer.max_score, flag, totalnoofquestion);
                            break;
                        default:
                            break;
                    }
                }
            }
            return finalscore;
        }
        /// <summary>
        /// Gives points earned as a percentage of the maximum across the answer's detail rows,
        /// rounded to 2 places.
        /// </summary>
        public decimal CalculateSimpleScore(int cat_answer_id)
        {
            decimal score = 0;
            decimal maxPoint = 0;
            List<CATAnswerDetailsTable> catAns = catAnswerDetailsTableRepo.GetData("cat_answer_id = " + cat_answer_id).ToList();
            if (catAns != null && catAns.Count() > 0)
            {
                foreach (CATAnswerDetailsTable catData in catAns)
                {
                    score += catData.point;
                    maxPoint += catData.max_point;
                }
            }
            // The score is 0 when there are no answer rows or every max_point is
            // zero; no rows leaves maxPoint at 0. Example: points 3 and 4 out of 5 and 5 gives
            // 7/10*100 = 70.00.
            if (maxPoint == 0)
            {
                return 0;
            }
            return Decimal.Round(score / maxPoint * 100, 2);
        }
        /// <summary>
        /// Works like the simple score, except that each row's point and max_point are multiplied
        /// by its weight.
        /// </summary>
        public decimal CalculateWeightedScore(int cat_answer_id)
        {
            decimal score = 0;
            decimal maxPoint = 0;
            List<CATAnswerDetailsTable> catAns = catAnswerDetailsTableRepo.GetData("cat_answer_id = " + cat_answer_id).ToList();
            if (catAns != null && catAns.Count() > 0)
            {
                foreach (CATAnswerDetailsTable catData in catAns)
                {
                    score += (catData.point * catData.weight);
                    maxPoint += (catData.max_point * catData.weight);
                }
            }

            // Each row counts weight times over in both sums, so equal weights give the same
            // result as the simple method. Example: point 2 of 4 at weight 3 and point 4 of 4 at
            // weight 1 gives 10/16*100 = 62.50. A zero weighted maximum gives 0 here too.
            if (maxPoint == 0)
            {
                return 0;
            }
            return Decimal.Round(score / maxPoint * 100, 2);
        }
        /// <summary>
        /// Maps the level-score total x from the range [min_value, maximum] onto [min_threshold,
        /// max_threshold]. The result is rounded to 2 places.
        /// </summary>
        public decimal CalculateCustomScore(CATSetting catSetting, int cat_answer_id, decimal max_score, string flag, int totalnoofquestion)
        {
            decimal a = 0, b = 0, x = 0, min = 0, max = 0;
            a = catSetting.min_threshold;
            b = catSetting.max_threshold;
            min = catSetting.min_value;
            // Level-wise scores come from the answer repository, while the maximum is built from
            // the details repository's rows.
            List<LevelWiseScore> levelWiseScore = catAnswerRepo.GetLevelWiseScore(cat_answer_id);
            x = CalculateInitialScore(levelWiseScore);
            max = CalculateMaximumScore(cat_answer_id, totalnoofquestion);
            return Decimal.Round(CalculateCustomFinalScore(a, b, x, min, max, flag), 2);
        }
        /// <summary>
        /// Totals correct_answer_score over all levels; a null or empty list gives 0.
        /// </summary>
        private decimal CalculateInitialScore(List<LevelWiseScore> levelWiseScore)
        {
            decimal score = 0;
            if (levelWiseScore != null && levelWiseScore.Count > 0)
            {
                foreach (LevelWiseScore level in levelWiseScore.OrderBy(x => x.cat_setting_level_order).ToList())
                {
                    score += level.correct_answer_score;
                }
            }
            return score;
        }
        /// <summary>
        /// Sums max_point times weight over the answer's detail rows, and gives 0 when there are
        /// none. When totalnoofquestion is non-zero, the last row in the order the repository
        /// returns counts its weight twice. Rows of max 5 at weight 1 and max 5 at weight 2 give 5
        /// + 10 = 15 when it is zero, but 5 + 5*(2+2) = 25 otherwise.
        /// </summary>
        private decimal CalculateMaximumScore(int cat_answer_id, int totalnoofquestion)
        {
            decimal maxscore = 0;
            int count = 0;
            List<CATAnswerDetailsTable> catAnsDetailTable = catAnswerDetailsTableRepo.GetData("cat_answer_id = " + cat_answer_id).ToList();
            if (totalnoofquestion == 0)
            {
                if (catAnsDetailTable != null && catAnsDetailTable.Count() > 0)
                {
                    foreach (CATAnswerDetailsTable catAns in catAnsDetailTable)
                    {
                        maxscore += (catAns.max_point * catAns.weight);
                    }
                }
            }
            else
            {
                if (catAnsDetailTable != null && catAnsDetailTable.Count() > 0)
                {
                    foreach (CATAnswerDetailsTable catAns in catAnsDetailTable)
                    {
                        count = count + 1;
                        if (count == catAnsDetailTable.Count)
                        {
                            int cnt = catAns.weight;
                            maxscore += (catAns.max_point * (catAns.weight + cnt));
                        }
                        else
                        {
                            maxscore += (catAns.max_point * catAns.weight);
                        }
                    }
                }
            }


            return maxscore;
        }
        /// <summary>
        /// Applies the linear map. With a=0, b=10, min=0, max=20 and x=15, the mapped value is
        /// 10*15/20 + 0 = 7.5 and the percentage is 7.5/10*100 = 75. When max does not exceed min,
        /// the mapped value is 0, so the percentage is 0 too.
        /// </summary>
        private decimal CalculateCustomFinalScore(decimal a, decimal b, decimal x, decimal min, decimal max, string flag)
        {
            decimal finalscore = 0;
            decimal tempfinalScore = 0;
            if ((max - min) > 0)
            {
                tempfinalScore = ((b - a) * (x - min)) / (max - min) + a;
            }
            else
            {
                tempfinalScore = 0;
            }
            finalscore = (tempfinalScore / b) * 100;

            // Flag "Virtualfinalpoint" returns the mapped value rather than the percentage; any
            // other flag, null included, gets the percentage.
            if (flag == "Virtualfinalpoint")
            {
                return tempfinalScore;
            }
            else
            {
                return finalscore;
            }
        }
    }
}
