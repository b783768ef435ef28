/*
 * Defines the numeric codes for questionnaires, CAT rules, tasks, SPIFs, scorecards, wallets,
 * tickets, logs, receipts, notifications and content modules as enums nested in one class, and
 * adds two static reflection helpers that turn an enum value into display text. Both helpers find
 * the enum field named by the value and return the text of its DescriptionAttribute, or the
 * value's ToString() when there is none. GetDescription accepts only MyTasksEvent, while
 * GetEnumDescription accepts any boxed enum value and also handles numbers that have no member
 * name. The helpers share no state and can be called in any order. Several enums declare alias
 * members that reuse an earlier number; where aliases carry a description, its text matches the
 * member it copies, so the displayed text is the same whichever name reflection picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace SELMELIN.POCOs
{
    public partial class Enums
    {
        /// <summary>
        /// Maps a MyTasksEvent to its display text by reading the [Description] on the matching
        /// enum field, so ResolvedTask yields "Completed Task" rather than its member name. Unlike
        /// GetEnumDescription it does not first check that the value has a name, so en must be a
        /// declared member: the field lookup below depends on ToString() returning a member name.
        /// </summary>
        public static string GetDescription(Enums.MyTasksEvent en)
        {
            // GetType on the boxed value returns the enum type itself, which exposes each member
            // as a public static field.
            System.Type type = en.GetType();

            // For a declared member ToString() gives the member name, e.g. 2 gives "EditedTask",
            // which is the name the field is stored under.
            System.Reflection.FieldInfo fi = type.GetField(en.ToString());

            // The typed GetCustomAttributes overload returns an array whose element type is
            // DescriptionAttribute, so the cast succeeds; the array is empty when the member has
            // no [Description].
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Each declared MyTasksEvent member has exactly one [Description], so declared members
            // take the first branch; only the first attribute is read in any case.
            if (attributes.Length > 0)
                return attributes[0].Description;
            else
                return en.ToString();
        }

        /// <summary>
        /// Retrieves the description for a given enum value, if set; if no description set, reuturns the
        /// value's ToString()
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetEnumDescription(object value)
        {
            // value must be a non-null boxed enum: GetType on null throws NullReferenceException,
            // and Enum.GetName below throws ArgumentException when the type is not an enum.
            Type type = value.GetType();

            // Enum.GetName returns null when no member has this exact number, e.g.
            // (CATRuleActions)2, because that enum skips 2, or a combined
            // QuestionnaireMobileStatus such as Correct | Warning (3). For a number shared by
            // alias members it returns one of the names, and which one is not specified.
            string name = Enum.GetName(type, value);
            // Numbers with no name skip the attribute lookup and go straight to ToString(), so
            // (CATRuleActions)2 yields "2", and Correct | Warning yields "Correct, Warning"
            // because that enum is marked [Flags].
            if (name != null)
            {
                // Resolves the member name to its public static field, where the [Description]
                // attribute is attached.
                var field = type.GetField(name);
                if (field != null)
                {
                    // Attribute.GetCustomAttribute returns null when the member has no
                    // [Description]; the as cast keeps that null rather than throwing.
                    DescriptionAttribute attr =
                           Attribute.GetCustomAttribute(field,
                             typeof(DescriptionAttribute)) as DescriptionAttribute;
                    if (attr != null)
                    {
                        // Alias members carry the same text as the member they copy, so the result
                        // does not depend on which name GetName chose: RecalculationType.User and
                        // UserWiseRecalculation both give "User Wise Recalculation".
                        return attr.Description;
                    }
                }
            }
            // Fallback for unnamed numbers and for members without [Description], e.g.
            // TaskStatus.InProgress yields "InProgress" and NotificationType.MyTasks_NewTask
            // yields "MyTasks_NewTask".
            return value.ToString();
        }

        #region Questionnaire

        /// <summary>
        /// Values step by 10; QuestionnaireSectionRenderEnum declares only List and Wizard, at the
        /// same numbers 10 and 20.
        /// </summary>
        public enum QuestionnaireRenderEnum
        {
            List = 10,
            Wizard = 20,
            Quiz = 30,
            Evaluation = 40
        }

        public enum QuestionnaireSectionRenderEnum
        {
            List = 10,
            Wizard = 20
        }

        /// <summary>
        /// Standalone is 0, so a zero-initialised field of this type reads as Standalone.
        /// </summary>
        public enum QuestionnaireUsedFor
        {
            Standalone = 0,
            Campaigns = 1,
            MyTasks = 2
        }

        /// <summary>
        /// Same names and numbers as QuestionnaireNotifyType: User 10, Role 20.
        /// </summary>
        public enum CAT_NotifyType
        {
            User = 10,
            Role = 20
        }

        /// <summary>
        /// Each description equals its member name, so GetEnumDescription gives the same text as
        /// ToString() here.
        /// </summary>
        public enum CAT_QuestionGroup_Options
        {
            [Description("A")]
            A = 1,
            [Description("B")]
            B = 2,
            [Description("C")]
            C = 3

        }

        /// <summary>
        /// GetEnumDescription turns these into spaced labels, e.g. CATGroup (3) yields "CAT Group".
        /// </summary>
        public enum CAT_Question_Title_Group_Options
        {
            [Description("Question Group")]
            QuestionGroup = 1,
            [Description("Question Library Group")]
            QuestionLibraryGroup = 2,
            [Description("CAT Group")]
            CATGroup = 3
        }

        /// <summary>
        /// These three starting picks appear again in CATRuleActions under different numbers:
        /// FIRSTQUESTION is 2 here, but the matching pick-first action is 4 there, so a number
        /// cannot be cast from one enum to the other.
        /// </summary>
        public enum CAT_Setting_Starting_Action
        {
            [Description("Pick a RANDOM Question")]
            RANDOM = 1,
            [Description("Pick FIRST Question from a Level")]
            FIRSTQUESTION = 2,
            [Description("Pick NEXT Question from a Level")]
            NEXTQUESTION = 3
        }

        /// <summary>
        /// Display text comes only from the descriptions: GetEnumDescription returns "Single
        /// Choice" for 1, "Multiple Choice" for 2 and "Image Choice" for 3.
        /// </summary>
        public enum CAT_Question_Type
        {
            [Description("Single Choice")]
            A = 1,
            [Description("Multiple Choice")]
            B = 2,
            [Description("Image Choice")]
            C = 3
        }

        /// <summary>
        /// Custom_Score displays as "Custom", which is shorter than its name; the other two show
        /// their names with a space.
        /// </summary>
        public enum CAT_Scoring_Methods
        {
            [Description("Simple Score")]
            Simple_Score = 1,
            [Description("Weighted Score")]
            Weighted_Score = 2,
            [Description("Custom")]
            Custom_Score = 3
        }

        /// <summary>
        /// Numbering starts at 1, so a zero-initialised completion_type holds 0, which has no
        /// member name.
        /// </summary>
        public enum completion_type
        {
            Completed = 1,
            Time_out = 2,
            Time_out_with_score = 3
        }

        #region CAT-RULE-CONDITION

        /// <summary>
        /// Descriptions are the comparison symbols, so GetEnumDescription(GREATERTHANEQUAL) yields
        /// "&gt;=". Numbering starts at 1 here and in MyWalletRuleConditionOperator but at 0 in
        /// ScorecardRuleOperater, so one symbol has different numbers across these enums: "=" is 1
        /// here and 0 there.
        /// </summary>
        public enum CATRuleConditionOperator
        {
            [Description("=")]
            EQUAL = 1,
            [Description(">")]
            GREATERTHAN = 2,
            [Description(">=")]
            GREATERTHANEQUAL = 3,
            [Description("<")]
            LESSTHEN = 4,
            [Description("<=")]
            LESSTHENEQUAL = 5
        }

        /// <summary>
        /// Parameters run 1 through 8; the comma after TIME_ELAPSED is legal C# and adds no member.
        /// </summary>
        public enum CATRuleConditionParameter
        {
            [Description("Current Level")]
            CURRENT_LEVEL = 1,
            [Description("Current Answer Status(Correct/Wrong)")]
            CURRENT_ANSWER_STATUS = 2,
            [Description("Current Answer Points")]
            CURRENT_ANSWER_POINTS = 3,
            [Description("Current Answer Score")]
            CURRENT_ANSWER_SCORE = 4,
            [Description("Number of Correct Answers")]
            NUMBER_OF_CORRECT_ANSWERS = 5,
            [Description("Number of Wrong Answers")]
            NUMBER_OF_WRONG_ANSWERS = 6,
            [Description("Number of Questions Answered")]
            NUMBER_OF_QUESTIONS_ANSWERED = 7,
            [Description("Time Elapsed")]
            TIME_ELAPSED = 8,
        }

        /// <summary>
        /// Only 1 and 2 are named; 0 has no member, so an unset value does not read as either
        /// outcome.
        /// </summary>
        public enum CATRuleConditionValue
        {
            [Description("CORRECT")]
            CORRECT = 1,
            [Description("INCORRECT")]
            INCORRECT = 2
        }

        #endregion

        #region CAT-RULE-ACTIONS

        /// <summary>
        /// Numbering skips 2: members are 1, 3, 4, 5, 6, 7. A stored 2 casts to a value with no
        /// name, and GetEnumDescription returns "2" for it.
        /// </summary>
        public enum CATRuleActions
        {
            [Description("Pick a RANDOM Question from a Level")]
            Pick_a_RANDOM_Question = 1,
            [Description("PICK a RANDOM Question from all Level")]
            Pick_a_RANDOM_Question_from_all_Level = 3,
            [Description("PICK FIRST Question from a Level")]
            Pick_FIRST_Question_based_on_Question_Ordering_Level_Question = 4,
            [Description("PICK NEXT Question from a Level")]
            Pick_NEXT_Question_based_on_Question_Ordering_Level_Question = 5,
            [Description("Complete CAT")]
            Complete_CAT = 6,
            [Description("Multiple Selections")]
            Multiple_Selections = 7
        }

        #endregion

        /// <summary>
        /// Steps by 10 like CAT_TeamsTargetType, but the same number names different targets in the
        /// two enums, e.g. 20 is Company_role here and User_Group there.
        /// </summary>
        public enum CAT_UsersTargetType
        {
            Person = 10,
            Company_role = 20,
            Company_tag = 30
        }

        public enum CAT_TeamsTargetType
        {
            User = 10,
            User_Group = 20,
            Store = 30,
            StoreGroup = 40
        }

        /// <summary>
        /// Template (1) sits below Draft, and Queued (15) falls between Draft (10) and Pending
        /// (20), so numeric order is Template, Draft, Queued, Pending, Closed, Published. The
        /// trailing comma adds no member.
        /// </summary>
        public enum QuestionnaireStatusDescr
        {
            Template = 1,
            Draft = 10,
            Queued = 15,
            Pending = 20,
            Closed = 30,
            Published = 40,
        }

        public enum QuestionnaireNotifyType
        {
            User = 10,
            Role = 20
        }


        /// <summary>
        /// Simple is 0 and is the default; the other types jump to 20, 30 and 40, with nothing at
        /// 10.
        /// </summary>
        public enum QuestionnaireType
        {
            Simple = 0,
            Audit = 20,
            TeamPVR = 30,
            TeamManagerMidYearAppraisalReview = 40

        }


        /// <summary>
        /// Only Invalid has an explicit value; each later member takes the next integer, so
        /// StartedQuestionnaire is 1 and Login is 5.
        /// </summary>
        public enum QuestionnaireEventType
        {
            Invalid = 0,
            StartedQuestionnaire,
            StoppedQuestionnaire,
            FinishedQuestionnaire,
            ApplicationStart,
            Login

        }

        /// <summary>
        /// [Flags] with powers of two, so members combine bitwise: Correct | Saved is 5 and prints
        /// "Correct, Saved". No member is 0, so an empty set prints "0". Once values are combined,
        /// test them with HasFlag or a mask rather than with equality.
        /// </summary>
        [Flags]
        public enum QuestionnaireMobileStatus
        {
            Correct = 1,
            Warning = 2,
            Saved = 4
        }
        #endregion

        #region Tasks

        /// <summary>
        /// Numbering skips 2: SimpleTask 0, CorrectiveTask 1, VisitLog 3.
        /// </summary>
        public enum MyTasksTaskType
        {
            [Description("Simple Task")]
            SimpleTask = 0,
            [Description("Corrective Task")]
            CorrectiveTask = 1,
            [Description("Visit Log")]
            VisitLog = 3
        }

        public enum GroupedTasksType
        {
            /// <summary>
            /// Steps by 10 from TemplateID to TaskID; there is no 0 member.
            /// </summary>
            TemplateID = 10,
            BaseTemplateID = 20,
            TaskID = 30
        }
        /// <summary>
        /// Invalid at 0 is the default value. Real priorities start at 10 (Low) and rise with severity,
        /// so High &gt; Normal holds numerically.
        /// </summary>
        public enum TaskPriority
        {
            Invalid = 0,
            Normal = 20,
            High = 30,
            Critical = 40,
            ShowStopper = 50,
            /// <summary>
            /// Low and Medium are declared last but keep their numbers, so sorting by value gives
            /// Low 10, Normal 20, Medium 25, High 30, Critical 40, ShowStopper 50. Enum.GetValues
            /// also returns them in this numeric order, not in declaration order.
            /// </summary>
            Low = 10,
            Medium = 25
        }

        public enum TaskStatus
        {
            /// <summary>
            /// Numbers are spaced and not contiguous: Draft 10 jumps to Assigned 35, NotDoable 55
            /// sits between Cancelled 50 and PendingReview 60, and the upper-case names continue
            /// from 110 to 150 in steps of 10 after PendingDistribution 100.
            /// </summary>
            Draft = 10,
            Assigned = 35,
            InProgress = 40,
            Cancelled = 50,
            NotDoable = 55,
            PendingReview = 60,
            Resolved = 70,
            Aborted = 80,
            Reclassified = 90,
            PendingDistribution = 100,
            MYINPROGRESS = 110,
            PROJECT = 120,
            INON_HOLD = 130,
            BLOCKED = 140,
            WAITING = 150
        }

        public enum TasklistStatus
        {
            /// <summary>
            /// PendingStatus (0) and Pending (1) are different values; a zero-initialised field
            /// holds PendingStatus, not Pending.
            /// </summary>
            PendingStatus = 0,
            Pending = 1,
            Completed = 2
        }

        public enum TaskActionStatus
        {
            /// <summary>
            /// Numeric order ends Overdue 60, Completed 70, Open 80, so Open is the highest value
            /// in this enum.
            /// </summary>
            Draft = 10,
            Queued = 15,
            PendingApproval = 20,
            Rejected = 25,
            Published = 30,
            Cancelled = 50,
            Overdue = 60,
            Completed = 70,
            Open = 80
        }

        public enum ActionIterationDates
        {
            Absolute = 10,
            Relative = 20
        }

        /// <summary>
        /// Shares names but not numbers with TaskActionStatus: Overdue is 30 here and 60 there, so
        /// values must be converted by name or by an explicit mapping, not by a cast.
        /// </summary>
        public enum TaskActionStatusTargetType
        {
            All = 10,
            InProgress = 20,
            Overdue = 30,
            Complete = 40
        }

        /// <summary>
        /// Steps by 10 from StoreGroup to Role; no 0 member.
        /// </summary>
        public enum TaskAssignmentLevel
        {
            StoreGroup = 10,
            Store = 20,
            Role = 30
        }

        /// <summary>
        /// Two resolutions at 10 and 20; 0 has no name.
        /// </summary>
        public enum TaskAssignmentResolution
        {
            StraightForward = 10,
            OnActivation = 20
        }

        /// <summary>
        /// Direct is 10 and DropBox is 20; 0 has no name.
        /// </summary>
        public enum TaskAssignmentType
        {
            Direct = 10,
            DropBox = 20
        }

        /// <summary>
        /// No 0 member, so a zero-initialised TaskApprovalAction matches neither Approve nor
        /// Reject.
        /// </summary>
        public enum TaskApprovalAction
        {
            Approve = 1,
            Reject = 2
        }

        public enum TaskCommentType
        {
            /// <summary>
            /// CanBeDone (15) is placed between CanNotBeDone (10) and Rejected (20).
            /// </summary>
            CanNotBeDone = 10,
            CanBeDone = 15,
            Rejected = 20,
            AddCommentToTask = 30
        }

        /// <summary>
        /// AllFlightPlanActions is 3, which equals FlightPlanActions | NonFlightPlanActions (1 |
        /// 2); the enum has no [Flags] attribute, so 3 prints as "AllFlightPlanActions".
        /// </summary>
        public enum AppearInFlightPlan
        {
            FlightPlanActions = 1,
            NonFlightPlanActions = 2,
            AllFlightPlanActions = 3
        }

        /// <summary>
        /// Only CreatedTask is numbered explicitly; each later member is one more than the previous
        /// one, as the trailing comments record, ending at TaskResponse 22. Inserting a member
        /// mid-list shifts every later number, and reordering does the same.
        /// </summary>
        public enum MyTasksEvent
        {
            [Description("Created Task")]
            CreatedTask = 1,
            [Description("Edited Task")]
            EditedTask, // 2
            [Description("Deleted Task")]
            DeletedTask,// 3
            [Description("Cancelled Task")]
            CancelledTask,// 4
            [Description("Rejected Task")]
            RejectedTask, // 5
            /// <summary>
            /// The description is "Completed Task" even though the member is ResolvedTask, so
            /// GetDescription(ResolvedTask) returns that text.
            /// </summary>
            [Description("Completed Task")]
            ResolvedTask, // 6
            [Description("Commented Task")]
            CommentedTask,// 7
            [Description("Followed Task")]
            FollowedTask, // 8
            [Description("Unfollowed Task")]
            UnfollowedTask, // 9
            [Description("Start Task")]
            StartTask, // 10
            [Description("Stop Task")]
            StopTask, //11
            [Description("Reassign Task")]
            ReAssign, // 12
            [Description("Upload File")]
            UploadFile,// 13
            [Description("Take Task")]
            TakeTask,// 14
            [Description("Increase Status")]
            IncreaseCompletionNumber,// 15 
            /// <summary>
            /// GetEnumDescription and GetDescription return this description text as written, not
            /// the member name.
            /// </summary>
            [Description("Descrease Status")]
            DecreaseCompletionNumber,// 16
            [Description("Cannot Be Done")]
            CannotBeDone,// 17
            [Description("Can Be Done")]
            CanBeDone,// 18
            [Description("Change Deadline")]
            ChangeDeadline,// 19
            [Description("Send Notification")]
            SendNotification,//20
            [Description("Remove Feedback")]
            RemoveFeedback,//21
            [Description("Task Response")]
            TaskResponse, //22
        }

        /// <summary>
        /// AllTabs is -1, the one negative value, kept apart from the concrete tabs 0 through 3.
        /// </summary>
        public enum TaskOverviewTabs
        {
            AllTabs = -1,
            Overview = 0,
            Comments = 1,
            NotDoable = 2,
            Overdue = 3
        }
               
        public enum TeamTaskFolder
        {
            ToDo = 0,
            Done = 1,
            Overdue = 2,
            NotDoable = 3,
            Review = 4
        }
        /// <summary>
        /// Only EditTask is numbered (1); the rest follow as ViewTask 2, TaskFromAction 3 and
        /// TaskTemplate 4.
        /// </summary>
        public enum ViewTaskDestination
        {
            EditTask = 1,
            ViewTask,
            TaskFromAction,
            TaskTemplate
        }

        public enum CalendarAgendaType
        {
            /// <summary>
            /// Steps by 10 from Month to Day; no 0 member.
            /// </summary>
            Month = 10,
            Week = 20,
            Day = 30
        }

        public enum CalendarEventType
        {
            Tasks = 1,
            Actions = 2
        }

        /// <summary>
        /// Uses the same numbers as CalendarEventType: 1 for tasks and 2 for actions.
        /// </summary>
        public enum FutureNotificationEntityType
        {
            MyTasks_Tasks = 1,
            MyTasks_Actions = 2
        }

        #endregion

        #region SPIFs

        /// <summary>
        /// Template (1) sits below Draft; Rejected (41) directly follows Cancelled (40);
        /// PendingFinalization 60, Approved 70 and AdoptedTemplate 80 lie above Closed 50.
        /// </summary>
        public enum SPIFStatusDescr
        {
            Template = 1,
            Draft = 10,
            PendingApproval = 20,
            Published = 30,
            Cancelled = 40,
            Rejected = 41,
            Closed = 50,
            PendingFinalization = 60,
            Approved = 70,
            AdoptedTemplate = 80
        }

        public enum SPIFPersonApprovalStatus
        {
            /// <summary>
            /// WaitingForPhase is 0, so it is the default; the answer states then run 1 to 3.
            /// </summary>
            WaitingForPhase = 0,
            PendingAnswer = 1,
            Approved = 2,
            Rejected = 3
        }

        /// <summary>
        /// Steps by 10 from Person to Area, matching the spacing of SpifTargetType.
        /// </summary>
        public enum SPIFRuleScope
        {
            Person = 10,
            Store = 20,
            Area = 30
        }

        public enum SPIFConditionCriteria
        {
            BasicSales = 1,
            Scorecard = 2
        }

        /// <summary>
        /// A separate type from SpifRewardType further down, which uses the same numbers 10 to 40
        /// for other names (money 10 here, Euros 10 there) and adds DaysOff 50; undefined (0) is
        /// the default here.
        /// </summary>
        public enum SPIFRewardType
        {
            undefined = 0,
            money = 10,
            tickets = 20,
            points = 30,
            awards = 40
        }
        #endregion

        #region Scorecards

        /// <summary>
        /// Only PerItem has a description, "Per Item"; the other members display as their names.
        /// </summary>
        public enum CalculationType
        {
            Linear = 0,
            Straight = 1,
            Scale = 2,
            [Description("Per Item")]
            PerItem = 3
        }
        
        public enum CompletionType
        {
            FileUpload = 1,
            QuestionnaireSubmission = 2,
            MarkAsCompleted = 3,
            QuickResponse = 4,
            TeamPVR = 5,
            /// <summary>
            /// NONE is declared after TeamPVR (5) but is 0, so it is still the default;
            /// FILE_UPLOAD_WAYFINDING takes 6.
            /// </summary>
            NONE = 0,
            FILE_UPLOAD_WAYFINDING = 6
        }

        public enum ScorecardImportParameterSource
        {
            /// <summary>
            /// Steps by 10 from ExcelColumn to AutoSelect; no 0 member.
            /// </summary>
            ExcelColumn = 10,
            FilenamePlaceholder = 20,
            SelectedValue = 30,
            AutoSelect = 40
        }

        public enum ConditionItemType
        {
            /// <summary>
            /// Item is 0 and is the default; ExcludeItem and BundleItem follow as 1 and 2.
            /// </summary>
            Item = 0,
            ExcludeItem = 1,
            BundleItem = 2
        }

        public enum CallingView
        {
            Undefined = 0,
            TeamEvaluation = 1
        }

        public enum IncrementalType
        {
            /// <summary>
            /// IncrementalType and ScaleItemType both place Linear at 1, with their other member at
            /// 0.
            /// </summary>
            Fixed = 0,
            Linear = 1
        }

        public enum ScaleItemType
        {
            Scale = 0,
            Linear = 1
        }
    
        public enum ScorecardStatus
        {
            Draft = 0,
            Pending = 1,
            Published = 2,
            Finished = 3,
            Stopped = 4,
            /// <summary>
            /// Staging is 100, set apart from the lifecycle values 0 through 4.
            /// </summary>
            Staging = 100
        }

        public enum ScorecardTargetType
        {
            /// <summary>
            /// Zero-based here, while SpifTargetType names the same three targets at 10, 20 and 30.
            /// </summary>
            Personal = 0,
            Team = 1,
            Area = 2
        }

        public enum ScorecardTargetWatcher
        {
            Target = 0,
            Watcher = 1
        }

        public enum ScorecardTitleType
        {
            Default = 0,
            Custom = 1
        }

        public enum ScorecardWatcherType
        {
            /// <summary>
            /// GetEnumDescription gives the full option text, e.g. RoleFilter (1) yields "Use Role
            /// Permissions &amp; Custom Filters".
            /// </summary>
            [Description("Use Role Permissions")]
            Role = 0,
            [Description("Use Role Permissions & Custom Filters")]
            RoleFilter = 1,
            [Description("Use Custom Filters Only")]
            Filter = 2
        }

        public enum ScorecardRuleType
        {
            /// <summary>
            /// HyperAchievement is 0 and therefore the default; IncrementalFactor is 1.
            /// </summary>
            [Description("Hyper-Achievement")]
            HyperAchievement = 0,
            [Description("Incremental factor")]
            IncrementalFactor = 1
        }

        public enum ScorecardIncrementalFactorType
        {
            /// <summary>
            /// Descriptions carry the option text, e.g. KpiCondition (0) displays as "All of these
            /// conditions are true".
            /// </summary>
            [Description("All of these conditions are true")]
            KpiCondition = 0,
            [Description("Weight combination")]
            WeightCondition = 1
        }

        /// <summary>
        /// Zero-based, unlike the 1-based rule operators above and below: "=" is 0 and "&lt;=" is 4
        /// here. The trailing comma adds no member.
        /// </summary>
        public enum ScorecardRuleOperater
        {
            [Description("=")]
            Equal = 0,
            [Description(">")]
            Greater = 1,
            [Description(">=")]
            GreaterEqual = 2,
            [Description("<")]
            Less = 3,
            [Description("<=")]
            LessEqual = 4,
        }

        #endregion

        public enum BackgroundNotificationEntities
        {
            /// <summary>
            /// Steps by 10 from ARTICLES to QUESTIONNAIRES; descriptions give the capitalised
            /// plural label.
            /// </summary>
            [Description("Articles")]
            ARTICLES = 10,
            [Description("Events")]
            EVENTS = 20,
            [Description("Products")]
            PRODUCTS = 30,
            [Description("Questionnaires")]
            QUESTIONNAIRES = 40
        }

        public enum BackgroundNotificationStatus
        {
            /// <summary>
            /// Steps by 10: Pending 10, Active 20, Closed 30.
            /// </summary>
            [Description("Pending")]
            Pending = 10,
            [Description("Active")]
            Active = 20,
            [Description("Closed")]
            Closed = 30
        }

        public enum PointRuleType
        {
            /// <summary>
            /// None is 0 and is the default; the three rule kinds follow as 1 to 3.
            /// </summary>
            None = 0,
            CriticalQuestionPenalty = 1,
            BooleanQuestion = 2,
            ZeroOutGroup = 3
        }

        #region Comments

        public enum CommentTypeList
        {
            /// <summary>
            /// Numbered 1 to 3 with no 0 member.
            /// </summary>
            Comment = 1,
            NotDoable = 2,
            Delayed = 3
        }

        public enum CommentStatus
        {
            /// <summary>
            /// Steps by 10 up to Archived 50; the trailing comma adds no member.
            /// </summary>
            [Description("Pending")]
            Pending = 10,
            [Description("Published")]
            Published = 20,
            [Description("Spam")]
            Spam = 30,
            [Description("Rejected")]
            Rejected = 40,
            [Description("Archived")]
            Archived = 50,
        }
        #endregion

        #region WIDGETS
        public enum WidgetPages
        {
            /// <summary>
            /// Numbered 1 to 3 with no 0 member.
            /// </summary>
            Article = 1,
            Event = 2,
            Product = 3

        }
        #endregion  
        #region LanguageSection
        public enum LanguageSection
        {
            /// <summary>
            /// Steps by 10 from GENERAL 10 to PROFILEPAGE 90; each description is the readable
            /// section title.
            /// </summary>
            [Description("General")]
            GENERAL = 10,
            [Description("Login")]
            LOGIN = 20,
            [Description("Forgot Password")]
            FORGOT_PASSWORD = 30,
            [Description("Register")]
            REGISTER = 40,
            [Description("Tabs")]
            TABS = 50,
            [Description("Side Menu")]
            SIDEMENU = 60,
            [Description("Store Pages")]
            STOREPAGES = 70,
            [Description("Shopping Cart")]
            SHOPPINGCART = 80,
            [Description("Profile Page")]
            PROFILEPAGE = 90
        }
        #endregion
        #region Data Imports
        public enum DataImportOrigin
        {
            /// <summary>
            /// Excel is 2 here but 1 in DataImportModalType, and SQL is 3 here but 2 there, so
            /// values of these two enums cannot be cast between each other.
            /// </summary>
            User = 1,
            Excel = 2,
            SQL = 3,
            Service = 4
        }

        public enum DataImportModalType
        {
            Excel = 1,
            SQL = 2
        }

        public enum DataImportStatusResult
        {
            /// <summary>
            /// Pending is 0 and is the default before an import resolves to 1 or 2.
            /// </summary>
            Pending = 0,
            ImportSucceded = 1,
            ImportFailed = 2
        }

        /// <summary>
        /// Possible supported DB servers of BinaryTree.Data
        /// </summary>
        public enum DatabaseTypeCode
        {
            [Description("MS SQL Server")]
            MSSQLServer = 1000,

            [Description("PostgreSQL")]
            PostgreSQL = 2000,

            [Description("Oracle")]
            Oracle = 3000,

            [Description("My SQL")]
            MySQL = 4000
        }

        #endregion

        #region MarketPlaceOrders
        public enum MarketPlaceOrderPaymentStatus
        {
            /// <summary>
            /// Steps by 10; the descriptions give spaced labels such as "Paid At Store" for 30.
            /// </summary>
            [Description("Not Paid")]
            NOT_PAID = 10,
            [Description("Paid Online")]
            PAID_ONLINE = 20,
            [Description("Paid At Store")]
            PAID_AT_STORE = 30
        }
        public enum MarketPlaceOrderDeliveryOption
        {
            /// <summary>
            /// GetEnumDescription returns the description text, so COLLECT_AT_STORE (10) displays
            /// as "Pick From Pharmacy".
            /// </summary>
            [Description("Pick From Pharmacy")]
            COLLECT_AT_STORE = 10,
            [Description("Home Delivery")]
            DELIVERY_AT_HOME = 20
        }
        public enum OrderStatus
        {
            /// <summary>
            /// Steps by 10: Pending 10, Processing 20, Delivered 30.
            /// </summary>
            [Description("Pending")]
            Pending = 10,
            [Description("Processing")]
            Processing = 20,
            [Description("Delivered")]
            Delivered = 30
        }
        #endregion

        #region MyWallet
        public enum MyWalletTargetType
        {
            /// <summary>
            /// Numbered 1 to 3 with no 0 member.
            /// </summary>
            [Description("User")]
            User = 1,
            [Description("Group")]
            Group = 2,
            [Description("Store")]
            Store = 3
        }

        public enum MyWalletApprovalStatus
        {
            /// <summary>
            /// Seven values, each pairing a visibility (Visible or Hidden) with an approval state;
            /// they are plain numbers 1 to 7, not bit flags, so visibility cannot be read by
            /// masking.
            /// </summary>
            [Description("Visible – Auto Approved")]
            Visible_Auto_Approved = 1,
            [Description("Hidden – Approval pending")]
            Hidden_Approval_Pending = 2,
            [Description("Visible – Approval pending")]
            Visible_Approval_Pending = 3,
            [Description("Hidden – Approved")]
            Hidden_Approved = 4,
            [Description("Visible – Approved")]
            Visible_Approved = 5,
            [Description("Hidden – Not Approved")]
            Hidden_Not_Approved = 6,
            [Description("Visible – Not Approved")]
            Visible_Not_Approved = 7
        }

        public enum MyWalletEntriesBulkActions
        {
            /// <summary>
            /// Numbered 1 and 2; CHANGE_STATUS displays as "Change Status (To Value)".
            /// </summary>
            [Description("Change Status (To Value)")]
            CHANGE_STATUS = 1,
            [Description("Delete")]
            DELETE = 2
        }

        public enum MyWalletEntriesSource
        {
            /// <summary>
            /// Numbered 1 to 4 with no 0 member.
            /// </summary>
            [Description("Manual")]
            MANUAL = 1,
            [Description("Salespersons Evaluation")]
            SALESPERSONS_EVALUATION = 2,
            [Description("Promo Stands")]
            PROMO_STANDS = 3,
            [Description("Store Scorecards")]
            STORE_SCORECARDS = 4
        }

        public enum MyWalletPricelist
        {
            /// <summary>
            /// MyWalletPricelist and MyWalletTarget each hold the single member CAT_ANSWER_ENTITIES
            /// = 1 with the same description.
            /// </summary>
            [Description("CAT Answer Entities")]
            CAT_ANSWER_ENTITIES = 1
        }

        public enum MyWalletRuleConditionOperator
        {
            /// <summary>
            /// Same numbers and symbols as CATRuleConditionOperator, from EQUAL 1 to LESSTHENEQUAL
            /// 5. The trailing comma adds no member.
            /// </summary>
            [Description("=")]
            EQUAL = 1,
            [Description(">")]
            GREATERTHAN = 2,
            [Description(">=")]
            GREATERTHANEQUAL = 3,
            [Description("<")]
            LESSTHEN = 4,
            [Description("<=")]
            LESSTHENEQUAL = 5,
        }

        public enum MyWalletRuleConditionParameter
        {
            /// <summary>
            /// Numbered 1 through 12; the descriptions are the labels returned by
            /// GetEnumDescription, e.g. 5 yields "QUESTIONNAIRE # of Correct Answers".
            /// </summary>
            [Description("QUESTIONNAIRE Answered/Completed")]
            QUESTIONNAIRE_STATUS = 1,
            [Description("CAT Answered/Completed")]
            CAT_STATUS = 2,
            [Description("Task Status Completed/Not Completed")]
            TASK_STATUS = 3,
            [Description("QUESTIONNAIRE Score")]
            QUESTIONNAIRE_SCORE = 4,
            [Description("QUESTIONNAIRE # of Correct Answers")]
            QUESTIONNAIRE_NO_OF_CORRECT_ANSWERS = 5,
            [Description("QUESTIONNAIRE Answer Time")]
            QUESTIONNAIRE_ANSWER_TIME = 6,
            [Description("CAT Score")]
            CAT_SCORE = 7,
            [Description("CAT # Of Correct Answers")]
            CAT_NO_OF_CORRECT_ANSWERS = 8,
            [Description("CAT Answer Time")]
            CAT_ANSWER_TIME = 9,
            [Description("Scorecards Total Score")]
            SCORECARDS_TOTAL_SCORES = 10,
            [Description("Scorecard Kpi Score")]
            SCORECARD_KPI_SCORE = 11,
            [Description("Task Progess")]
            TASK_PROGRESS = 12
        }

        public enum MyWalletRuleConditionParameterValue
        {
            /// <summary>
            /// Numbered 1 through 8; Storekpi (6) displays as "Store KPI".
            /// </summary>
            [Description("Scorecard Ranking")]
            Scorecard_Ranking = 1,
            [Description("KPI Ranking")]
            KPI_Ranking = 2,
            [Description("Scorecard Points")]
            Scorecard_Points = 3,
            [Description("KPI Points")]
            KPI_Points = 4,
            [Description("KPI Value")]
            KPI_Value = 5,
            [Description("Store KPI")]
            Storekpi = 6,
            [Description("Scorecard")]
            ScoreCard = 7,
            [Description("Scorecard KPI")]
            ScorecardKpi = 8
        }
        public enum MyWalletRuleConditionValue
        {
            /// <summary>
            /// TRUE is 1 and FALSE is 2, so 0 is neither, and these numbers do not line up with a
            /// bool converted to an integer.
            /// </summary>
            [Description("TRUE")]
            TRUE = 1,
            [Description("FALSE")]
            FALSE = 2
        }
        
        public enum MyWalletTarget
        {
            [Description("CAT Answer Entities")]
            CAT_ANSWER_ENTITIES = 1
        }
        #endregion

        public enum ProductStatus
        {
            /// <summary>
            /// ProductStatus and MarketPlaceProductStatus declare the same members and numbers; the
            /// trailing comma adds no member.
            /// </summary>
            [Description("Draft")]
            Draft = 10,
            [Description("Published")]
            Published = 20,
            [Description("Archived")]
            Archived = 30,
        }

        public enum MarketPlaceProductStatus
        {
            [Description("Draft")]
            Draft = 10,
            [Description("Published")]
            Published = 20,
            [Description("Archived")]
            Archived = 30,
        }

        #region TransactionTypes

        public enum TransactionTypeModules
        {
            /// <summary>
            /// Numbered 1 to 7; MarketPlaceItem displays as "MarketPlace Items".
            /// </summary>
            [Description("Questionnaires")]
            Questionnaires = 1,
            [Description("Scorecard")]
            Scorecard = 2,
            [Description("Tasks")]
            Tasks = 3,
            [Description("CAT")]
            CAT = 4,
            [Description("MarketPlace Items")]
            MarketPlaceItem = 5,
            [Description("Magazine Module")]
            MagazineModule = 6,
            [Description("Reward")]
            Reward = 7
        }

        public enum ModuleToRedirect
        {
            /// <summary>
            /// Numbered 1 and 2 with no 0 member.
            /// </summary>
            [Description("MarketPlace Item")]
            MARKETPLACEITEM = 1,
            [Description("Magazine")]
            MAGAZINE = 2
        }

        public enum Modules
        {
            /// <summary>
            /// Scorecard is 1 and Tasks is 2 here, while TransactionTypeModules numbers them 2 and
            /// 3.
            /// </summary>
            [Description("Scorecard")]
            Scorecard = 1,
            [Description("Tasks")]
            Tasks = 2
        }

        public enum RecalculationType
        {
            [Description("User Wise Recalculation")]
            UserWiseRecalculation = 1,
            [Description("For All Users")]
            ForAllUsers = 2,
            /// <summary>
            /// User and All are aliases of the two values above with matching descriptions, so
            /// GetEnumDescription returns the same text for 1 or 2 whichever name Enum.GetName
            /// picks; ToString() on those numbers may print either name.
            /// </summary>
            [Description("User Wise Recalculation")]
            User = UserWiseRecalculation,
            [Description("For All Users")]
            All = ForAllUsers
        }

        #endregion

        public enum Bulk_Action
        {
            /// <summary>
            /// Display text comes from the descriptions, not from the member names: RANDOM (1)
            /// yields "Change Valid From(To Value)", NEXTQUESTION (3) yields "Activate" and
            /// FourQUESTION (5) yields "Delete (Move To Trash)".
            /// </summary>
            [Description("Change Valid From(To Value)")]
            RANDOM = 1,
            [Description("Change Valid To(To Value)")]
            FIRSTQUESTION = 2,
            [Description("Activate")]
            NEXTQUESTION = 3,
            [Description("DeActivate")]
            THIRDQUESTION = 4,
            [Description("Delete (Move To Trash)")]
            FourQUESTION = 5
        }

        public enum ScorecardBatchImportScenarioExecutionStatus
        {
            /// <summary>
            /// Same layout as SpifBatchImportExecutionStatus: None 0, Success 10, then three error
            /// outcomes at 20, 30 and 40.
            /// </summary>
            None = 0,
            Success = 10,
            InvalidDataFoundError = 20,
            ExecutionExceptionError = 30,
            UnknownError = 40
        }

        public enum ScorecardBatchImportStatus
        {
            /// <summary>
            /// Steps by 10 from Pending 10 to ExceptionError 80; no 0 member.
            /// </summary>
            Pending = 10,
            Imported = 20,
            Validated = 30,
            InProgress = 40,
            Calculated = 50,
            Cancelled = 60,
            Invalid = 70,
            ExceptionError = 80
        }

        public enum ScorecardDataImportOrigin
        {
            /// <summary>
            /// ManualExcelImport is 0 and is the default; the other origins follow as 1 to 4.
            /// </summary>
            ManualExcelImport = 0,
            Api = 1,
            AutomatedExcelImport = 2,
            SqlImport = 3,
            AutomatedSqlImport = 4
        }

        public enum ScorecardDataTypeForImport
        {
            /// <summary>
            /// Zero-based; descriptions are the short labels, e.g. TemplateValueTarget (2) yields
            /// "Values and targets".
            /// </summary>
            [Description("Values")]
            TemplateValue = 0,
            [Description("Targets")]
            TemplateTarget = 1,
            [Description("Values and targets")]
            TemplateValueTarget = 2,
            [Description("Rankings")]
            TemplateRankings = 3
        }

        #region PYA Batch Imports

        public enum PYABatchImportStatus
        {
            /// <summary>
            /// NotRunning is 10 and Running 20; 0 has no name.
            /// </summary>
            NotRunning = 10,
            Running = 20
        }

        #endregion

        #region SPIF Batch Imports

        public enum SpifBatchImportExecutionStatus
        {
            None = 0,
            Success = 10,
            InvalidDataFoundError = 20,
            ExecutionExceptionError = 30,
            UnknownError = 40
        }

        #endregion

        public enum SpifRewardType
        {
            /// <summary>
            /// Steps by 10 up to DaysOff 50; no 0 member, unlike SPIFRewardType above, which has
            /// undefined = 0.
            /// </summary>
            Euros = 10,
            Badge = 20,
            Points = 30,
            Gift = 40,
            DaysOff = 50
        }

        public enum SpifRewardSystem
        {
            /// <summary>
            /// Steps by 10 from Fixed to Competition; no 0 member.
            /// </summary>
            Fixed = 10,
            Scale = 20,
            ForEvery = 30,
            Competition = 40
        }

        public enum SpifScaleType
        {
            Fixed = 10,
            Linear = 20,
            /// <summary>
            /// LinearReversed displays as "Linear-Reversed"; Fixed and Linear display as their
            /// names.
            /// </summary>
            [Description("Linear-Reversed")]
            LinearReversed = 30
        }

        public enum SpifStatus
        {
            /// <summary>
            /// Steps by 10 from Draft to Finished; no 0 member.
            /// </summary>
            Draft = 10,
            Pending = 20,
            Published = 30,
            Finished = 40
        }

        public enum SpifTargetType
        {
            Personal = 10,
            Team = 20,
            Area = 30
        }

        public enum SpifTotalTypes
        {
            undefined = 0,
            /// <summary>
            /// Each closed combination is its active counterpart plus 40, e.g.
            /// ACTIVE_FAVOURITE_SPIFS_ALL_COMPETITIONS 30 and
            /// CLOSED_FAVOURITE_SPIFS_ALL_COMPETITIONS 70; ALL_ALL_SPIFS_ALL_COMPETITIONS is 90 and
            /// undefined 0 is the default.
            /// </summary>
            ACTIVE_ALL_SPIFS_ALL_COMPETITIONS = 10,
            ACTIVE_ALL_SPIFS_FAVOURITE_COMPETITIONS = 20,
            ACTIVE_FAVOURITE_SPIFS_ALL_COMPETITIONS = 30,
            ACTIVE_FAVOURITE_SPIFS_FAVOURITE_COMPETITIONS = 40,
            CLOSED_ALL_SPIFS_ALL_COMPETITIONS = 50,
            CLOSED_ALL_SPIFS_FAVOURITE_COMPETITIONS = 60,
            CLOSED_FAVOURITE_SPIFS_ALL_COMPETITIONS = 70,
            CLOSED_FAVOURITE_SPIFS_FAVOURITE_COMPETITIONS = 80,
            ALL_ALL_SPIFS_ALL_COMPETITIONS = 90
        }

        public enum SpifType
        {
            /// <summary>
            /// undefined is 0 and is the default; simple and competition are 10 and 20.
            /// </summary>
            undefined = 0,
            simple = 10,
            competition = 20
        }

        public enum SysEntityType
        {
            SPIFConditionItemIncluded = 1,
            SPIFConditionItemExcluded = 2,
            SPIFConditionItemBundleIncluded = 3,
            SPIFConditionItemBundleExcluded = 4,
            SPIFConditionItemExcludeIncluded = 5,
            SPIFConditionItemExcludeExcluded = 6,
            MASTERListItems = 7,
            Questionnaire = 8,
            QuestionnaireSubmission = 9,
            EmployeeWorkingHours = 10,
            CompanyCompetition = 11,
            POIS = 12,
            GroupMonthlyBudget = 13,
            Teams = 14,
            Areas = 15,
            Groups = 16,
            TeamWallPost = 17,
            CompanyNoWorkDays = 18,
            CompanyOperatingHours = 19,
            QuestionnairePools = 20,
            UserBatchImport = 21,
            Products = 22,
            /// <summary>
            /// These alias members add no new numbers: each reuses a value declared above, e.g.
            /// SPIFConditionItemExceedingSalesIncluded is 5 like SPIFConditionItemExcludeIncluded,
            /// and CompanyProduct is 22 like Products. Only 1-4, 8, 9, 11 and 21 have one name; for
            /// the rest Enum.GetName and ToString() may return either name.
            /// </summary>
            SPIFConditionItemExceedingSalesIncluded = 5, SPIFConditionItemExceedingSalesExcluded = 6, MasterListItem = 7, CompanyEmployeeWorkingHour = 10, Poi = 12, GrpMonthlyTargetBudget = 13, CompanyTeamsAdmin = 14,
            CompanyStoreAreas = 15, CompanyStoreGroups = 16, TeamWallPosts = 17, CompanyNoWorkingDays = 18, CompanyStoreOperatingHour = 19, QuestionnairePool = 20, CompanyProduct = 22
        }

        public enum SysExclutionType
        {
            /// <summary>
            /// Person is 1 and Role is 2; 0 has no name.
            /// </summary>
            Person = 1,
            Role = 2
        }
        
        public enum SysOrigin
        {
            /// <summary>
            /// Web is 0 and therefore the default; Mobile is 1.
            /// </summary>
            Web = 0,
            Mobile = 1
        }

        public enum PushNotificationStatus
        {
            /// <summary>
            /// Pending is 10 and Sent is 20; 0 has no name.
            /// </summary>
            [Description("Pending")]
            Pending = 10,
            [Description("Sent")]
            Sent = 20
        }

        public enum TargetType
        {
            Undefined = 0,
            Person = 1,
            Role = 2,
            Store = 3,
            Area = 4,
            Group = 5,
            Unassigned = 6,
            /// <summary>
            /// NotInitialized and Employee alias 0 and 1, so they compare equal to Undefined and
            /// Person; Company 7 is a new value after Unassigned 6.
            /// </summary>
            NotInitialized = Undefined,
            Employee = Person,
            Company = 7
        }

        #region Tickets
        public enum TicketFolder
        {
            /// <summary>
            /// Steps by 10 from AssignedToMe to TeamTickets; no 0 member.
            /// </summary>
            AssignedToMe = 10,
            CreatedByMe = 20,
            TeamTickets = 30
        }
        public enum TicketStatus
        {
            New = 10,
            Pending = 20,
            Resolved = 30,
            Cancelled = 40,
            /// <summary>
            /// Deleted is 100, set apart from the status values 10 to 40.
            /// </summary>
            Deleted = 100
        }
        #endregion

        public enum TransactionStatus
        {
            [Description("Pending")]
            Pending = 1,
            [Description("Finalized")]
            Finalized = 2,
            [Description("Cancelled")]
            Cancelled = 3,
            [Description("Completed")]
            Completed = 4,
            /// <summary>
            /// completed and APPROVED alias Completed (4) and carry the same "Completed" text;
            /// Initiate is 5, numerically after Completed.
            /// </summary>
            [Description("Completed")]
            completed = Completed,
            [Description("Completed")]
            APPROVED = Completed,
            [Description("Initiate")]
            Initiate = 5
        }

        public enum ApprovalStatus
        {
            [Description("Pending Approval")]
            PendingApproval = 1,
            [Description("Rejected")]
            Rejected = 2,
            [Description("Approved")]
            Approved = 3,
            /// <summary>
            /// APPROVED aliases Approved (3) with the same description, so either name gives
            /// "Approved".
            /// </summary>
            [Description("Approved")]
            APPROVED = Approved
        }

        public enum TaskActionHistory
        {
            /// <summary>
            /// Steps by 10; descriptions give the full history text.
            /// </summary>
            [Description("End Date Extended Due To Task Change")]
            EndDateExtendedDueToTaskChanged = 10,
            [Description("Finalize Date Extended Due To Task Change")]
            FinalizeDateExtendedDueToTaskChanged = 20
        }

        public enum ReminderEntity
        {
            /// <summary>
            /// ReminderEntity and ReminderModule number the same five areas 1 to 5 in the same
            /// order.
            /// </summary>
            [Description("Questionnaire")]
            Questionnaire = 1,
            [Description("Task")]
            Task = 2,
            [Description("Scorecard")]
            Scorecard = 3,
            [Description("SPIF")]
            SPIF = 4,
            [Description("Campaign")]
            Campaign = 5
        }

        public enum ReminderEvent
        {
            /// <summary>
            /// Numbered 1 to 5 with no 0 member.
            /// </summary>
            [Description("Start Date")]
            StartDate = 1,
            [Description("End Date")]
            EndDate = 2,
            [Description("Visible From")]
            VisibleFrom = 3,
            [Description("Stopped Date")]
            StoppedDate = 4,
            [Description("Finalize Date")]
            FinalizeDate = 5
        }

        public enum ReminderModule
        {
            [Description("Questionnaires")]
            Questionnaires = 1,
            [Description("My Tasks")]
            MyTasks = 2,
            [Description("Scorecards")]
            Scorecards = 3,
            [Description("SPIFs")]
            SPIFs = 4,
            [Description("My Campaigns")]
            MyCampaigns = 5
        }

        public enum ReminderType
        {
            /// <summary>
            /// After is 1 and Before is 2; 0 has no name.
            /// </summary>
            [Description("After")]
            After = 1,
            [Description("Before")]
            Before = 2
        }

        // Reward Types
        public enum Reward_Type_Group
        {
            [Description("Points")]
            Points = 1,
            [Description("Money")]
            Money = 2,
            [Description("Coupons")]
            Coupons = 3,
            [Description("Badges")]
            Badges = 4,
            [Description("Boolean")]
            Boolean = 5,
            [Description("Target")]
            Target = 6,
            [Description("Scaled")]
            Scaled = 7,
            [Description("Request Based")]
            RequestBased = 8,
            /// <summary>
            /// The member name is Finantial but it displays as "Financial".
            /// </summary>
            [Description("Financial")]
            Finantial = 9,
            [Description("Recognition")]
            Recognition = 10,
            [Description("Work Schedules")]
            Work_Schedules = 11,
            [Description("Holidays")]
            Holidays = 12
        }
        
        // Action Types
        public enum Rule_Action_Type
        {
            /// <summary>
            /// Add is 1 and Subtract is 2; 0 has no name.
            /// </summary>
            [Description("Add")]
            Add = 1,
            [Description("Subtract")]
            Subtract = 2
        }
        
        // Trigger Values
        public enum Trigger_Value
        {
            /// <summary>
            /// Period_Finalization displays as "Score Finalization"; the other triggers show their
            /// names with spaces.
            /// </summary>
            [Description("Score Finalization")]
            Period_Finalization = 1,
            [Description("Task Completion")]
            Task_Completion = 2,
            [Description("Task In-Progress")]
            Task_In_Progress = 3,
            [Description("Task Take")]
            Task_Take = 4,
            [Description("Task Assignment")]
            Task_Assignment = 5
        }

        public enum TicketParamsType
        {
            /// <summary>
            /// Steps by 10 from Text 10 to Datetime 50.
            /// </summary>
            Text = 10,
            Decimal = 20,
            Integer = 30,
            MasterList = 40,
            Datetime = 50
        }

        public enum TicketHistory
        {
            /// <summary>
            /// Numbers are grouped by area: ticket edits 1 and 5, status 50, comments 100 and 105,
            /// assignees 150 to 160, attachments 200 to 225, custom fields 250.
            /// </summary>
            [Description("Created Ticket")]
            CreatedTicket = 1,
            [Description("Edit Ticket")]
            EditTicket = 5,
            [Description("Update Status")]
            UpdateStatus = 50,
            [Description("New Comment")]
            NewComment = 100,
            [Description("Delete Comment")]
            DeleteComment = 105,
            [Description("Add Ticket Assignee")]
            AddTicketAssignee = 150,
            [Description("Reassign Ticket Assignee")]
            ReassignTicketAssignee = 155,
            [Description("Delete Ticket Assignee")]
            DeleteTicketAssignee = 160,
            [Description("Upload Attachment")]
            UploadAttachment = 200,
            [Description("Delete Attachment")]
            DeleteAttachment = 210,
            [Description("Switch Attachment To Private")]
            SwitchAttachmentToPrivate = 220,
            [Description("Switch Attachment To Public")]
            SwitchAttachmentToPublic = 225,
            [Description("Edit Public Custom Fields")]
            EditCustomFields = 250
            
        }

        // Intervals for Filters by hours
        public enum EventRequestByHours
        {
            /// <summary>
            /// Each value equals its hour count, 1 through 11; there is no 0 or 12.
            /// </summary>
            One = 1,
            Two = 2,
            Three = 3,
            Four = 4,
            Five = 5,
            Six = 6,
            Seven = 7,
            Eight = 8,
            Nine = 9,
            Ten = 10,
            Eleven = 11
        }

        // Intervals for Filters by minutes
        public enum EventRequestByMinutes
        {
            /// <summary>
            /// Each value equals its minute count, from 0 to 45 in steps of 5; there is no 50 or
            /// 55.
            /// </summary>
            Zero = 0,
            Five = 5,
            Ten = 10,
            fiften = 15,
            Twenty = 20,
            TwentyFive = 25,
            Thirty = 30,
            ThirtFive = 35,
            Fourty = 40,
            Fourtyfive = 45
        }
        #region Receipts(Old Enum)

        public enum EReceiptType
        {
            /// <summary>
            /// All is -1, the one negative value; the concrete states run 0 to 2.
            /// </summary>
            All = -1,
            Pending = 0,
            Sent = 1,
            Failed = 2
        }

        #endregion
        #region Emails
        public enum EmailSendOption
        {
            /// <summary>
            /// No explicit numbers: Mailgun is 0 and the default, SMTP is 1, so reordering the
            /// members changes the stored numbers.
            /// </summary>
            Mailgun,
            SMTP
        }
        #endregion
        #region Receipts
        public enum eReceiptsTemplateType
        {
            /// <summary>
            /// Only the first member is numbered (1); the seven after it take 2 through 8, so an
            /// insertion shifts every later number.
            /// </summary>
            Zenmevia = 1,
            Franchise,
            Logisthrio,
            TotalSupport,
            Deltia4AP,
            TotalSupportCyprus,
            DeltiaAPCyprus,
            ZenmeviaCyprus
        }
        #endregion
        #region Push Notifications
        public enum NotificationSendType
        {
            /// <summary>
            /// Numbered 1 to 3 with no 0 member.
            /// </summary>
            App_Notification = 1,
            Email_Notification = 2,
            Sms_Notification = 3
        }

        public enum NotifyTarget
        {
            User = 1,
            Role = 2,
            Team = 3,
            /// <summary>
            /// Person aliases User (1) and Store aliases Team (3), so those pairs compare equal.
            /// </summary>
            Person = User,
            Store = Team
        }

        public enum NotificationType
        {
            /// <summary>
            /// Only some members have a description; most repeat the name, but
            /// MyTasks_UserMadeComment (10) displays as "MyTasks_TaskActionUserMadeComment", and
            /// members without one display as their name. Values run 10 to 300 in tens, with 195
            /// between 190 and 200, then 400 and 410.
            /// </summary>
            [Description("MyTasks_TaskActionUserMadeComment")]
            MyTasks_UserMadeComment = 10,
            [Description("MyTasks_TaskActionPublished")]
            MyTasks_TaskActionPublished = 20,
            [Description("MyTasks_TaskActionCompleted")]
            MyTasks_TaskActionCompleted = 30,
            MyTasks_TaskRequestReview = 40,
            [Description("MyTasks_CannotBeDone")]
            MyTasks_CannotBeDone = 50,
            MyTasks_Reassign_Task = 60,
            [Description("MyTasks_RejectedTask")]
            MyTasks_RejectedTask = 70,
            [Description("MyTasks_AcceptedTask")]
            MyTasks_AcceptedTask = 80,
            MyTasks_User_Batch_Notification = 90,
            MyTasks_WarningCompletionTask = 100,
            MyTasks_Restart_Task = 110,
            MyTasks_Inform_Old_Assignee = 120,
            [Description("MyTasks_CompleteTask")]
            MyTasks_CompleteTask = 130,
            MyTasks_TaskActionRePublished = 140,
            MyTasks_TakenTask = 150,
            MyTasks_NewTask = 160,
            [Description("MyTasks_CancelTask")]
            MyTasks_CancelTask = 170,
            MyTasks_NewDropboxTask = 180,
            MyTasks_CanBeDone = 190,
            MyTasks_EmailTaskReminder = 195,
            Tickets_NewTicket = 200,
            Tickets_AssignTicket = 210,
            Tickets_StatusChanged = 220,
            Tickets_TicketChanged = 230,
            Tickets_AddedComment = 240,
            Tickets_AddedFile = 250,
            Tickets_TicketChangedCustomFields = 260,
            MyTasks_UserChangeDueDate = 270,
            MyTasks_UserAddedMaterial = 280,
            MyTasks_NewTeamTask = 290,
            MyTasks_ClientMadeComment = 300,
            MyTasks_EmailDailyPlannerActions = 400,
            TASK_DELETED = 410,
        }
        #endregion

        #region EventsCategory
        public enum EventCategoryStatus
        {
            [Description("Draft")]
            Draft = 10,
            [Description("Published")]
            Published = 20,
            [Description("Archived")]
            Archived = 30,
            /// <summary>
            /// Unpublished aliases Draft (10) and carries the same "Draft" text.
            /// </summary>
            [Description("Draft")]
            Unpublished = Draft,
        }
        #endregion
        #region ProductCategory
        public enum ProductCategoryStatus
        {
            [Description("Draft")]
            Draft = 10,
            [Description("Published")]
            Published = 20,
            /// <summary>
            /// Archived displays as "Archive" here and in MarketPlaceProductCategoryStatus.
            /// </summary>
            [Description("Archive")]
            Archived = 30
        }

        public enum MarketPlaceProductCategoryStatus
        {
            [Description("Draft")]
            Draft = 10,
            [Description("Published")]
            Published = 20,
            [Description("Archive")]
            Archived = 30
        }
        #endregion

        #region Articles
        public enum ArticleStatus
        {
            [Description("Draft")]
            Draft = 10,
            [Description("Published")]
            Published = 20,
            [Description("Archive")]
            Archive = 30,
            /// <summary>
            /// BeingReviewed is 40, numerically above Archive 30.
            /// </summary>
            [Description("Being reviewed")]
            BeingReviewed = 40
        }
        #endregion

        #region Events Listing
        public enum EventStatus
        {
            [Description("Draft")]
            Draft = 10,
            [Description("Published")]
            Published = 20,
            [Description("Archive")]
            Archive = 30
        }
        public enum InterestedIn
        {
            [Description("WOMENSKINTYPE")]
            WOMENSKINTYPE = 1,
            [Description("MENSKINTYPE")]
            MENSKINTYPE = 2,
            /// <summary>
            /// None is declared last but is 0, so it is the default; the trailing comma adds no
            /// member.
            /// </summary>
            [Description("None")]
            None = 0,
        }
        public enum Favorite
        {
            [Description("Favorite1")]
            Favorite1 = 1,
            [Description("Favorite2")]
            Favorite2 = 2,
            [Description("Favorite3")]
            Favorite3 = 3,
            /// <summary>
            /// None is declared last but is 0 and therefore the default.
            /// </summary>
            [Description("None")]
            None = 0,
        }
        #endregion

        #region ArticleCategoryStatus
        public enum ArticleCategoryStatus
        {
            /// <summary>
            /// Steps by 10 from Draft to Archived.
            /// </summary>
            [Description("Draft")]
            Draft = 10,
            [Description("Published")]
            Published = 20,
            [Description("Archived")]
            Archived = 30
        }
        #endregion
        #region Campaigns

        public enum CampaignStatus
        {
            Draft = 10,
            Published = 20,
            /// <summary>
            /// Open repeats the literal 20, so it and Published are the same value; ToString() on
            /// 20 may print either name.
            /// </summary>
            Open = 20,
            Closed = 30
        }
        #endregion
        #region Files
        public enum FileType
        {
            /// <summary>
            /// ALL_TYPES is -1, apart from the concrete types 1 to 20; the trailing comma adds no
            /// member.
            /// </summary>
            ALL_TYPES = -1,
            PNG = 1,
            JPEG = 2,
            XLSX = 3,
            PDF = 4,
            DOCX = 5,
            PPTX = 6,
            ODT = 7,
            OTT = 8,
            ODM = 9,
            ODS = 10,
            OTS = 11,
            ODG = 12,
            OTG = 13,
            ODP = 14,
            OTP = 15,
            ODF = 16,
            ODC = 17,
            ODB = 18,
            MP4 = 19,
            MOV = 20,
        }
        #endregion

        #region products
        public enum MagProductCustomFieldType
        {
            /// <summary>
            /// MagProductCustomFieldType and MarketPlaceProductCustomFieldType share numbers 10 to
            /// 30, while MagMyProductCustomFieldType puts Integer at 10 and MasterList at 20.
            /// </summary>
            Text = 10,
            Integer = 20,
            MasterList = 30
        }

        #endregion

        #region products
        public enum MarketPlaceProductCustomFieldType
        {
            Text = 10,
            Integer = 20,
            MasterList = 30
        }
        #endregion

        #region Question Pools
        public enum EnteriesTargetType
        {
            [Description("User")]
            User = 1,
            /// <summary>
            /// Store is 3 and displays as "Teams"; 2 has no member.
            /// </summary>
            [Description("Teams")]
            Store = 3
        }
        #endregion
        #region Images Type
        public enum ProductImageType
        {
            [Description("List")]
            List = 10,
            [Description("Detail")]
            Detail = 20,
            /// <summary>
            /// ThumbNail aliases List (10) and Featured aliases Detail (20), each with the same
            /// description as the member it copies.
            /// </summary>
            [Description("List")]
            ThumbNail = List,
            [Description("Detail")]
            Featured = Detail
        }

        public enum ArticleImageType
        {
            [Description("List")]
            List = 10,
            [Description("Detail")]
            Detail = 20
        }

        public enum EventImageType
        {
            [Description("List")]
            List = 10,
            [Description("Detail")]
            Detail = 20
        }

        public enum ItemImageType
        {
            /// <summary>
            /// Steps by 10 from MarketPlaceList 10 to StoreDetail 60.
            /// </summary>
            [Description("MarketPlaceList")]
            MarketPlaceList = 10,
            [Description("MarketPlaceDetail")]
            MarketPlaceDetail = 20,
            [Description("MobileList")]
            MobileList = 30,
            [Description("MobileDetail")]
            MobileDetail = 40,
            [Description("StoreList")]
            StoreList = 50,
            [Description("StoreDetail")]
            StoreDetail = 60

        }

        public enum AppConfigImageType
        {
            [Description("List")]
            List = 10,
            [Description("Detail")]
            Detail = 20
        }
        #endregion

        public enum MarketPlaceProductImageType
        {
            [Description("List")]
            List = 10,
            [Description("Detail")]
            Detail = 20
        }
        public enum SkinType
        {
            [Description("Normal")]
            Normal = 1,
            [Description("Dry")]
            Dry = 2,
            /// <summary>
            /// The member name is lower-case oily, but it displays as "Oily".
            /// </summary>
            [Description("Oily")]
            oily = 3,
            [Description("to Dry")]
            toDry = 4,
            [Description("to Oily")]
            toOily = 5
        }

        public enum Preferences
        {
            /// <summary>
            /// Numbered 1 to 7 with no 0 member.
            /// </summary>
            [Description("SkinCare")]
            SkinCare = 1,
            [Description("BodyCare")]
            BodyCare = 2,
            [Description("makeup")]
            makeup = 3,
            [Description("fragrance")]
            fragrance = 4,
            [Description("Hair")]
            Hair = 5,
            [Description("Suncare")]
            Suncare = 6,
            [Description("Children")]
            Children = 7
        }

        #region Logs
        public enum LogType
        {
            Info = 100,
            Warning = 200,
            Fail = 300,
            Error = 400,
            Exception = 500,
            /// <summary>
            /// INFO and ERROR alias Info (100) and Error (400). Debug is 600, the highest value, so
            /// numeric order places it after Exception 500.
            /// </summary>
            INFO = Info,
            ERROR = Error,
            Debug = 600
        }

        public enum LogModule
        {
            /// <summary>
            /// Steps by 100 from System 100 to IncrementalRun 1300.
            /// </summary>
            System = 100,
            Questionnaires = 200,
            Scorecards = 300,
            DataTransfers = 400,
            RalreTroManagement = 500,
            Quartz = 600,
            SPIFunds = 700,
            MyTasks = 800,
            Loyalty = 900,
            DATA = 1000,
            ENGINE = 1100,
            FIXING = 1200,
            IncrementalRun = 1300
        }
        #endregion
        #region MyWallet

        public enum LoyaltyPersonRegistrationStatus
        {
            /// <summary>
            /// Pending is 0 and the default; Ok and Error are 100 and 200.
            /// </summary>
            Pending = 0,
            Ok = 100,
            Error = 200
        }

        public enum LoyaltyRewardRequestResolutionType
        {
            Unresolved = 0,
            /// <summary>
            /// Approved is 100 and Rejected 200 here, but LoyaltyPointsAttributionStatus reverses
            /// them (Rejected 100, Accepted 200), so the positive outcome has a different number in
            /// each.
            /// </summary>
            Approved = 100,
            Rejected = 200
        }


        public enum LoyaltyPointsAttributionStatus
        {
            Unresolved = 0,
            Rejected = 100,
            Accepted = 200
        }

        public enum LoyaltyTransactionType
        {
            /// <summary>
            /// Numbered 1 to 5 with no 0 member.
            /// </summary>
            PointsAttribution = 1,
            PointsRedemption = 2,
            GiftPoints = 3,
            PenaltyPoints = 4,
            CorrectiveAction = 5
        }

        public enum SourceType
        {
            /// <summary>
            /// frontend is 1 and backend is 2; 0 has no name.
            /// </summary>
            frontend = 1,
            backend = 2
        }
        #endregion


        #region Scheduler Jobs
        /// <summary>
        /// <para>The job types that can be initiated by the service</para>
        /// </summary>
        public enum QuartzJobTypes
        {
            /// <summary>
            /// Zero-based, so QuestionnaireRecurrence is the default.
            /// </summary>
            QuestionnaireRecurrence = 0,
            TaskActionRecurrence = 1
        }

        #endregion

        #region Magazine
        public enum MagRenderingLayoutTemplate
        {
            /// <summary>
            /// Numbered 1 to 3; descriptions give the readable layout names.
            /// </summary>
            [Description("No. of columns")]
            NOOFCOLUMNS = 1,
            [Description("Custom layout")]
            CUSTOMLAYOUT = 2,
            [Description("Render As Floating")]
            RENDERASFLOATING = 3
        }
        public enum MagCategoryTitleAlignment
        {
            [Description("Left")]
            LEFT = 1,
            [Description("Center")]
            CENTER = 2,
            [Description("Right")]
            RIGHT = 3
        }
        public enum MagSearchEntityType
        {
            [Description("Article")]
            Article = 1
        }
        public enum MagMemberGroupStatus
        {
            /// <summary>
            /// Active (1) is declared before Inactive (0), so a zero-initialised value reads as
            /// Inactive.
            /// </summary>
            [Description("Active")]
            Active = 1,
            [Description("Inactive")]
            Inactive = 0
        }

        public enum MagMyProductCustomFieldType
        {
            Integer = 10,
            MasterList = 20
        }
        public enum MagMyProductMemberSegmentStatus
        {
            /// <summary>
            /// Published is 40, numerically above Closed 30.
            /// </summary>
            [Description("Pending")]
            Pending = 10,
            [Description("Active")]
            Active = 20,
            [Description("Closed")]
            Closed = 30,
            [Description("Published")]
            Published = 40
        }
        public enum MagMyProductMemberSegmentUserStatus
        {
            [Description("Active")]
            Active = 10,
            [Description("Inactive")]
            Inactive = 20,
            [Description("Locked")]
            Locked = 30
        }

        public enum MagNotificationBatchStatus
        {
            [Description("Pending")]
            Pending = 10,
            [Description("Active")]
            Active = 20,
            [Description("Closed")]
            Closed = 30
        }

        public enum MagNotificationBatchTargetAudience
        {
            /// <summary>
            /// MagNotificationBatchTargetAudience and MagEventUserType declare the same members,
            /// numbers and descriptions.
            /// </summary>
            [Description("Member Groups")]
            MemberGroups = 10,
            [Description("Member Segments")]
            MemberSegments = 20,
            [Description("Individual Members")]
            IndividualMembers = 30
        }
        #endregion
        #region Magazine-Event
        public enum MagEventParticipantStatus
        {
            /// <summary>
            /// Steps by 10 from YES to INTERESTED; no 0 member.
            /// </summary>
            [Description("Yes")]
            YES = 10,
            [Description("No")]
            NO = 20,
            [Description("Maybe")]
            MAYBE = 30,
            [Description("Interested")]
            INTERESTED = 40
        }

        public enum MagEventUserType
        {
            [Description("Member Groups")]
            MemberGroups = 10,
            [Description("Member Segments")]
            MemberSegments = 20,
            [Description("Individual Members")]
            IndividualMembers = 30
        }
        #endregion
    }
}
