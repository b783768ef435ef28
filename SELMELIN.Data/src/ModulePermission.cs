/*
 * Numeric codes for each module and sub-feature permission across the Store, Business, Magazine,
 * CAT, MyWallet, MobileApp, MarketPlace and POI areas. Parent areas sit at round values, and their
 * sub-permissions take the codes just after them, such as 600 for Administer and 601 to 615 for
 * its items. The enum has no Flags attribute and the codes are not powers of two, so each value
 * stands alone: OR-ing 601 and 602 gives 603, which is the Positions code. Several names share one
 * value, so those names cannot be told apart at runtime.
 */
namespace SELMELIN.Data
{
    /// <summary>
    /// Declaration order is not numeric order, because the 24000 to 26000 block is written after
    /// 45010, while Enum.GetValues returns members sorted by value. No member is 0, so
    /// default(ModulePermission) has no name and ToString gives "0".
    /// </summary>
    public enum ModulePermission
    {
        SelmelinStore_Platform = 100,
        SelmelinStore_Questionnaires = 200,
        SelmelinBusiness_Platform = 300,
        SelmelinBusiness_Questionnaires = 400,
        SelmelinBusiness_Settings = 500,
        /// <summary>
        /// 501 is the only code between 500 and 600.
        /// </summary>
        SelmelinBusiness_CompanyDepartments = 501,

        SelmelinBusiness_Administer = 600,
        SelmelinBusiness_Administer_Users = 601,
        SelmelinBusiness_Administer_ApprovalLevels = 602,
        SelmelinBusiness_Administer_Positions = 603,
        SelmelinBusiness_Administer_UserGroups = 604,
        SelmelinBusiness_Administer_SupplierGroups = 605,
        SelmelinBusiness_Administer_ApprovalChart = 606,
        SelmelinBusiness_Administer_RolesPermissions = 607,
        /// <summary>
        /// eReceipts takes 608 inside the Administer run although its name has no Administer part,
        /// and eReceipts_Templates does the same at 611.
        /// </summary>
        SelmelinBusiness_eReceipts = 608,
        SelmelinBusiness_Administer_Monitor_Logins = 609,
        SelmelinBusiness_AdministerImei = 610,
        SelmelinBusiness_eReceipts_Templates = 611,
        SelmelinBusiness_Administer_ManageTeamWalls = 612,
        /// <summary>
        /// This member uses the Rool prefix but belongs to the SelmelinBusiness administer block;
        /// its 613 sits between 612 and 614.
        /// </summary>
        RoolBusiness_Administer_ManageOperatingHours = 613,
        SelmelinBusiness_Administer_UserBatchImport = 614,
        SelmelinBusiness_Administer_UserLog = 615,
        /// <summary>
        /// Business scorecards at 700 is a separate code from SelmelinStore_Scorecards at 1550 and
        /// from the 30000 to 30008 management codes.
        /// </summary>
        SelmelinBusiness_Scorecards = 700,

        SelmelinBusiness_Requests = 800,
        SelmelinBusiness_Offers = 900,
        SelmelinBusiness_Expenses = 1000,
        SelmelinBusiness_Messages = 1100,
        SelmelinBusiness_Datasources = 1200,
        SelmelinStore_AccessAllStores = 1300,
        SelmelinStore_CreateQRCode = 1400,
        SelmelinStore_ChangePassword = 1500,
        SelmelinStore_Scorecards = 1550,
        SelmelinStore_StoreScorecard = 1600,
        SelmelinStore_NewScorecard = 1610,
        SelmelinStore_StoreProfile = 1700,
        SelmelinStore_StoreTarget = 1800,
        SelmelinStore_SalesmanTarget = 1900,
        SelmelinStore_Team = 2000,
        SelmelinStore_ViewGroupScorecards = 2100,
        SelmelinStore_ViewStoreScorecards = 2200,
        SelmelinStore_ViewRelatedRolesPersonalScorecards = 2250,


        SelmelinBusiness_Targets = 2300,
        SelmelinBusiness_TargetsSubmits = 2301,
        SelmelinBusiness_ManageDailyAgenda = 2302,

        SelmelinBusiness_DataTransfer = 2400,
        SelmelinBusiness_Support = 2500,
        /// <summary>
        /// The RalreTro management codes run from 2600 to 2608, with admin at 2700 and the budget
        /// codes from 2800.
        /// </summary>
        SelmelinBusiness_RalreTroManagement = 2600,
        SelmelinBusiness_RalreTroManagement_PLATTS_Values = 2601,
        SelmelinBusiness_RalreTroManagement_Ports = 2602,
        SelmelinBusiness_RalreTroManagement_Ships = 2603,
        SelmelinBusiness_RalreTroManagement_Oilers = 2604,
        SelmelinBusiness_RalreTroManagement_Calculation_Rules = 2605,
        SelmelinBusiness_RalreTroManagement_PLATTS_Archive = 2606,
        SelmelinBusiness_RalreTroManagement_Fuel_Prices = 2607,
        SelmelinBusiness_RalreTroManagement_Settings = 2608,

        SelmelinBusiness_RalreTroAdmin = 2700,

        SelmelinBusiness_RalreTroBudgetManagement = 2800,
        SelmelinBusiness_RalreTroCommercialBudgetManagement = 2801,
        SelmelinBusiness_RalreTroFinancialBudgetManagement = 2802,
        /// <summary>
        /// 2803 to 2805 continue the 2800 run, though their names carry no budget or RalreTro part.
        /// </summary>
        SelmelinBusiness_EmployeeWorkingHours = 2803,
        SelmelinBusiness_CompanyCompetition = 2804,
        SelmelinBusiness_GroupMonthlyBudget = 2805,

        SelmelinBusiness_Warehousing = 2900,

        /// <summary>
        /// Business and Store SPIF codes each have a base code and a New code 50 above it,
        /// 3000/3050 and 3100/3150, and the Store side adds 3160 for related roles.
        /// </summary>
        SelmelinBusiness_SPIFModule = 3000,
        SelmelinBusiness_SPIFNewModule = 3050,

        SelmelinStore_SPIFModule = 3100,
        SelmelinStore_SPIFNewModule = 3150,
        SelmelinStore_SPIFNewModule_RelatedRoles = 3160,
        SelmelinStore_Analytics = 3200,

        SelmelinBusiness_MasterLists = 3300,
        /// <summary>
        /// Business POI at 4000 is separate from the MobileApp POI codes 45007, 45008 and 45010 and
        /// from the POIMembers run at 47000.
        /// </summary>
        SelmelinBusiness_Poi = 4000,


        /// <summary>
        /// MyTasks sub-codes step by 10, from 5000 to 5050, and 5020 carries the SelmelinStore
        /// prefix inside this Business run.
        /// </summary>
        SelmelinBusiness_MyTasks = 5000,
        SelmelinBusiness_MyTasks_Handle_Approvals = 5010,
        SelmelinStore_MyTasks_Handle_Reviews = 5020,
        SelmelinBusiness_MyTasks_CreateAction = 5030,
        SelmelinBusiness_MyTasksList_Library = 5040,
        SelmelinBusiness_MyTasksList_ApploginLog = 5050,

        SelmelinBusiness_Campaigns = 6000,
        SelmelinBusiness_Shift = 7000,
        SelmelinBusiness_Analytics = 8000,


        /// <summary>
        /// Store MyTasks also steps by 10, from 9000 to 9050.
        /// </summary>
        SelmelinStore_MyTasks = 9000,
        SelmelinStore_MyTasks_PersonalTasks = 9010,
        SelmelinStore_MyTasks_ManageTeamTasks = 9020,
        SelmelinStore_ManageAreaTasks = 9030,
        SelmelinStore_AccessMyTasksFromAllStores = 9040,
        SelmelinStore_AccessTeamTasksFromAllStores = 9050,

        SelmelinBusiness_TaskCategory = 9500,

        /// <summary>
        /// Codes from 10000 to 19000 stand 500 or more apart.
        /// </summary>
        SelmelinStore_MyTeamTasks = 10000,

        SelmelinStore_PersonalCalendar = 12000,
        SelmelinStore_TeamCalendar = 12500,
        SelmelinStore_ReAssignTask = 13000,

        SelmelinBusiness_ViewFlightPlan = 14000,

        SelmelinBusiness_MyTasks_ManageActions = 15000,

        SelmelinBusiness_ManageCompanyTasks = 16000,

        SelmelinStore_CancelMyTeamTasks = 18000,

        SelmelinStore_ViewFlightPlan = 19000,

        /// <summary>
        /// Loyalty sub-codes step by 100, from 20100 to 20400, and Store Loyalty is a separate code
        /// at 21000.
        /// </summary>
        SelmelinBusiness_Loyalty = 20000,
        SelmelinBusiness_Loyalty_ManageRequests = 20100,
        SelmelinBusiness_Loyalty_ManageAccounts = 20200,
        SelmelinBusiness_Loyalty_ManageRewards = 20300,
        SelmelinBusiness_Loyalty_ManageRewardRequests = 20400,

        SelmelinStore_Loyalty = 21000,
        SelmelinBusiness_Tickets = 22000,
        SelmelinBusiness_TicketsPrivateEntitiesAccess = 22100,

        /// <summary>
        /// Store ticket codes step by 100 from 23000 to 23400, with 23410 placed just after
        /// TicketsAvailableForAssign.
        /// </summary>
        SelmelinStore_Tickets = 23000,
        SelmelinStore_ManageTickets = 23100,        
        SelmelinStore_EditTicketsAssignee = 23200,
        SelmelinStore_TicketsPrivateEntitiesAccess = 23300,
        SelmelinStore_TicketsAvailableForAssign = 23400,
        SelmelinStore_ManageAreaTickets = 23410,
        SelmelinStore_ViewTeamWall = 23500,

        /// <summary>
        /// These are Store codes, separate from SelmelinMagazine_CreateArticle at 33002 and
        /// SelmelinMagazine_CreateEvent at 38002.
        /// </summary>
        SelmelinStore_CreateArticle = 23600,
        SelmelinStore_CreateEvent = 23700,
        SelmelinStore_EventRequest = 23800,

        /// <summary>
        /// The scorecard management codes run from 30000 to 30008 and include DataImport at 30006.
        /// </summary>
        SelmelinBusiness_CategoriesManagement = 30000,
        SelmelinBusiness_PeriodsQuartalsTemplates = 30001,
        SelmelinBusiness_KpiScaleTemplates = 30002,
        SelmelinBusiness_RankingParametersManagement = 30003,
        SelmelinBusiness_KpiManagement = 30004,
        SelmelinBusiness_ScorecardManagement = 30005,
        SelmelinBusiness_DataImport = 30006,
        SelmelinBusiness_RankingExclusionManagement = 30007,
        SelmelinBusiness_PeriodLocking = 30008,

        SelmelinStore_TargitImportView = 31000,

        /// <summary>
        /// Translation view is 32000 and edit is 32100, and MobileApp_ViewTranslations is a
        /// separate code at 45009.
        /// </summary>
        SelmelinBusiness_ViewTranslations = 32000,
        SelmelinBusiness_EditApplicationTranslations = 32100,

        /// <summary>
        /// This shares 33000 with SelmelinMagazine_Magazine and SelmelinMagazine_Dashboard, so all
        /// three are the same value and compare equal.
        /// </summary>
        SelmelinBusiness_ExternalPYABatchImport = 33000,

        /// <summary>
        /// At 25000 this has the same value as SelmelinStore_MYWallet, so ToString and Enum.GetName
        /// on either value can return either name.
        /// </summary>
        RoolStore_Leads = 25000,

        /// <summary>
        /// A switch cannot list both Magazine and Dashboard as case labels, because equal constants
        /// count as duplicate cases.
        /// </summary>
        SelmelinMagazine_Magazine = 33000,
        SelmelinMagazine_Dashboard = 33000,
        /// <summary>
        /// From here the Magazine sub-codes step by 1 under each thousand, for example 33001 to
        /// 33006 and 34001 to 34002, up to 39004.
        /// </summary>
        SelmelinMagazine_ViewArticles =33001,
        SelmelinMagazine_CreateArticle=33002,
        SelmelinMagazine_ArticleCategories=33003,
        SelmelinMagazine_Comments=33004,
        SelmelinMagazine_SendInvitation=33005,
        SelmelinMagazine_ViewInvitation=33006,

        SelmelinMagazine_Search = 34000,
        SelmelinMagazine_SearchCategories=34001,
        SelmelinMagazine_SearchItems = 34002,

        SelmelinMagazine_MyProduct = 35000,
        SelmelinMagazine_MemberSegments = 35001,
        SelmelinMagazine_MemberSegmentCreate = 35002,
        SelmelinMagazine_CustomAttributes = 35003,

        SelmelinMagazine_Members = 36000,
        SelmelinMagazine_ViewMembers =36001,
        SelmelinMagazine_CreateMember=36002,
        SelmelinMagazine_MemberGroups=36003,

        SelmelinMagazine_Settings = 37000,
        SelmelinMagazine_NotificationBatches=37001,
        SelmelinMagazine_NotificationBatcheCreate=37002,
        SelmelinMagazine_NotificationBatcheView=37003,

        SelmelinMagazine_Events = 38000,
        SelmelinMagazine_ViewEvents=38001,
        SelmelinMagazine_CreateEvent=38002,
        SelmelinMagazine_EventCategories=38003,
        SelmelinMagazine_EventChart=38004,
        SelmelinMagazine_EventRequest = 38005,
        SelmelinMagazine_EventRequestHistory = 38006,

        SelmelinMagazine_Products = 39000,
        SelmelinMagazine_ViewProducts = 39001,
        SelmelinMagazine_CreateProduct = 39002,
        SelmelinMagazine_ProductCategories = 39003,
        SelmelinMagazine_CustomFields = 39004,

        /// <summary>
        /// This uses the Roll prefix, unlike the Selmelin names around it.
        /// </summary>
        RollGoogleReviews = 40000,
        RollGoogleReviews_ViewReviews = 40001,

        /// <summary>
        /// CAT codes run with no gaps from 41000 to 41026, and the Store CAT codes sit at 42000 and
        /// 42001.
        /// </summary>
        SelmelinCAT = 41000,
        SelmelinCAT_LibraryGroup = 41001,
        SelmelinCAT_QuestionGroup = 41002,

        SelmelinCAT_CreateQuestionLibrary = 41003,
        SelmelinCAT_ViewQuestionLibrary = 41004,
        SelmelinCAT_DifficultyLevel = 41005,
        SelmelinCAT_CodeGenerationSetting = 41006,
        
        /// <summary>
        /// CreateQUestion and QUestionGroupC keep their capital U, and Enum.Parse is case-sensitive
        /// by default, so a string must match the name exactly.
        /// </summary>
        SelmelinCAT_CreateQUestion = 41007,
        SelmelinCAT_ViewQuestion = 41008,
        
        SelmelinCAT_QuestionGroupA = 41009,
        SelmelinCAT_QuestionGroupB = 41010,
        SelmelinCAT_QUestionGroupC = 41011,

        SelmelinCAT_QuestionLibraryGroupA = 41012,
        SelmelinCAT_QuestionLibraryGroupB = 41013,
        SelmelinCAT_QuestionLibraryGroupC = 41014,

        SelmelinCAT_QuestionCATGroupA = 41015,
        SelmelinCAT_QuestionCATGroupB = 41016,
        SelmelinCAT_QuestionCATGroupC = 41017,

        SelmelinCAT_CreateCAT = 41018,
        SelmelinCAT_ViewCAT = 41019,

        SelmelinCAT_AssignCATToEntities = 41020,
        SelmelinCAT_ViewManageEntities = 41021,

        SelmelinCAT_ViewAnswers = 41022,
        SelmelinCAT_ViewAnswerResults = 41023,
        SelmelinCAT_AssignQuestionsToLibrary = 41024,

        SelmelinCAT_ImportQuestion = 41025,
        SelmelinCAT_ResultSlab = 41026,


        SelmelinStore_CAT = 42000,
        SelmelinStore_CAT_StartCAT = 42001,
        /// <summary>
        /// The MyWallet names have no Selmelin prefix and mix MyWallet and Mywallet casing, and
        /// their codes run with no gaps from 43000 to 43016.
        /// </summary>
        MyWallet = 43000,
        MyWallet_RewardType = 43001,
        MyWallet_RewardTypeGroup = 43002,
        MyWallet_ManageEventTriggers = 43003,
        Mywallet_CreateRule=43004,
        MyWallet_ManageEntries=43005,
        Mywallet_Entries=43006,
        MyWallet_ManageMyWalletRule = 43007,
        MyWallet_Account = 43008,

        MyWallet_PriceListHeader = 43009,
        MyWallet_TransactionType = 43010,
        MyWallet_WalletBalance = 43011,
        MyWallet_CreateRewardTransaction=43012,
        MyWallet_ViewRewardTransaction=43013,
        MyWallet_BalanceRecalculation=43014,
        MyWallet_CreateRedemption=43015,
        MyWallet_ViewRedemption=43016,
        
        /// <summary>
        /// Wallet product codes take 44000 to 44012, apart from the MyWallet run above and from
        /// SelmelinStore_MYWallet at 25000.
        /// </summary>
        SelmelinMyWallet_Products = 44000,
        SelmelinMyWallet_ViewProducts = 44001,
        SelmelinMyWallet_CreateProduct = 44002,
        SelmelinMyWallet_ProductCategories = 44003,
        SelmelinMyWallet_Family = 44004,
        SelmelinMyWallet_SubFamily = 44005,
        SelmelinMyWallet_Viewpricelist = 44006,
        SelmelinMyWallet_Createpricelist = 44007,
        SelmelinMyWallet_Group = 44008,
        SelmelinMyWallet_Category = 44009,
        SelmelinMyWallet_Vat = 44010,
        SelmelinMyWallet_Orders =44011,
        SelmelinMyWallet_Gifts = 44012,

        /// <summary>
        /// MobileApp codes run from 45000 to 45010, and BackgroundNotification at 45001 and
        /// BackgroundNotifications at 45002 differ only by the trailing s.
        /// </summary>
        MobileApp = 45000,
        MobileApp_BackgroundNotification = 45001,
        MobileApp_BackgroundNotifications = 45002,
        MobileApp_CreateBackgroundNotification = 45003,
        MobileApp_BackgroundnotificationTrigger = 45004,
        MobileApp_AppConfigurationSetting = 45005,
        MobileApp_HomePage = 45006,
        MobileApp_CreatePOI = 45007,
        MobileApp_ViewPOI = 45008,
        MobileApp_ViewTranslations = 45009,
        MobileApp_SearchpoiLocation = 45010,

        /// <summary>
        /// These Store marketplace and wallet codes are written after 45010 but hold 24000 to
        /// 26000, so listings sorted by value put them between 23800 and 30000.
        /// </summary>
        SelmelinStore_MarketPlaceProduct = 24000,
        SelmelinStore_MarketPlaceProductCategories = 24001,
        SelmelinStore_MarketPlaceProductProducts = 24002,
        SelmelinStore_MarketPlaceProductProductDetail = 24003,
        /// <summary>
        /// SelmelinStore_MYWallet has the same value as RoolStore_Leads, 25000, so a switch cannot
        /// carry both as case labels.
        /// </summary>
        SelmelinStore_MYWallet = 25000,
        SelmelinStore_MarketPlaceItem = 26000,
        /// <summary>
        /// SelmelinMarketPlace_Item at 46000 is a separate code from SelmelinStore_MarketPlaceItem
        /// at 26000.
        /// </summary>
        SelmelinMarketPlace_Item = 46000,
        SelmelinMarketPlace_CreateItem = 46001,
        SelmelinMarketPlace_ViewItem = 46002,


        POIMembers = 47000,
        POIMembers_CreatePOIMember = 47001,
        /// <summary>
        /// POIMembers_ViewPOIMember has the same value as POIMembers_CreatePOIMember, 47001, so the
        /// two compare equal, a check for one also matches the other, and ToString on 47001 can
        /// return either name. The run then continues from 47002 to 47005.
        /// </summary>
        POIMembers_ViewPOIMember = 47001,
        POIMembers_ViewPOIOrder = 47002,
        POIMembers_ScanOrder = 47003,
        POIMembers_CreateRedemptionItem = 47004,
        POIMembers_ViewRedemptionItem = 47005,

    }
}
