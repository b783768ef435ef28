/*
 * Defines three enums of fixed numeric codes: the application's modules, the categories of logged
 * user events, and the individual events. Modules members carry System.ComponentModel Description
 * attributes, so their display text can differ from the member name, as with DATATRANSFER shown as
 * "Data Transfer". All values are written out explicitly, so each number stays the same if members
 * are moved, and undefined = 0 is the default that an unset field of each enum holds.
 */
using System.ComponentModel;

namespace Selmelin.Data.Services
{
        /// <summary>
        /// Each named member has a Description attribute whose text can be read through reflection,
        /// while ToString still returns the member name.
        /// </summary>
        public enum Modules
        {
        /// <summary>
        /// This has no Description attribute, so any lookup of description text gets nothing for a
        /// default-valued field.
        /// </summary>
        undefined = 0,

        [Description("Questionnaires")]
        QUEST = 1,
        [Description("Wallet")]
        WALLET = 2,
        [Description("Scorecard")]
        SCORECARD = 3,
        [Description("Target")]
        TARGET = 4,
        [Description("Team")]
        TEAM = 5,
        /// <summary>
        /// SYSTEM and LOYALTY use uppercase description text, so their display text equals the
        /// member name, unlike most other members here.
        /// </summary>
        [Description("SYSTEM")]
        SYSTEM = 6,
        [Description("LOYALTY")]
        LOYALTY = 7,
        [Description("Tickets")]
        TICKETS = 8,
        [Description("Tasks")]
        TASKS = 9,
        [Description("Activity")]
        Activity = 10,
        [Description("Campaign")]
        CAMPAIGN = 11,
        [Description("RalreTro")]
        RALRETRO = 12,
        [Description("Parameters")]
        PARAMETERS = 13,
        [Description("Locations")]
        LOCATIONS = 14,
        /// <summary>
        /// This description contains a space, so code that matches description text against member
        /// names will not find DATATRANSFER this way.
        /// </summary>
        [Description("Data Transfer")]
        DATATRANSFER = 15,
        [Description("Messages")]
        MESSAGES = 16,
        [Description("E-Receipts")]
        ERECEIPTS=17,
        [Description("Shifts")]
        SHIFTS=18,
        [Description("SPIFs")]
        SPIFS=19,
        [Description("Warehouse")]
        WAREHOUSE=20,
        [Description("Magazine")]
        MAGAZINE=21,
        [Description("MagazineSearch")]
        MAGAZINESEARCH=22,
        [Description("MagazineMyProduct")]
        MAGAZINEMYPRODUCT=23,
        [Description("MagazineMembers")]
        MAGAZINEMEMBERS=24,
        [Description("MagazineEvents")]
        MAGAZINEEVENTS=25,
        [Description("MagazineSettings")]
        MAGAZINESETTINGS=26,
        /// <summary>
        /// The description text here is "MagazineGoogleReviews" while the member is
        /// MAGAZINEREVIEWS, so a lookup by name and a lookup by description give different strings.
        /// </summary>
        [Description("MagazineGoogleReviews")]
        MAGAZINEREVIEWS = 27,
        [Description("MagazineProducts")]
        MAGAZINEPRODUCTS = 28,
        [Description("GoogleReviews")]
        GOOGLEREVIEWS = 29,

        [Description("CATLibraryGroups")]
        CATLIBRARYGROUPS = 30,


        [Description("MyWallet")]
        MYWALLET=31,
        [Description("MobileApp")]
        MobileApp =32,

        [Description("SFM")]
        SFM = 21,


        [Description("POIMembers")]
        POIMembers = 33,
        };

    /// <summary>
    /// These six categories carry only XML summaries and no Description attributes, so their text
    /// form is the member name, such as "activity_view".
    /// </summary>
    public enum LogUserEventCategories
        {       
            undefined = 0,

            /// <summary>
            /// act - aktivierung klick
            /// </summary>
            event_types = 1,

            /// <summary>
            /// view - beobachtung
            /// </summary>
            activity_view = 2,

            /// <summary>
            /// fav - favoritisieren
            /// </summary>
            favourite = 3,

            /// <summary>
            /// pinned - gepinnt
            /// </summary>
            pinned = 4,

            /// <summary>
            /// portal - frontend page
            /// </summary>
            frontend = 5,

            /// <summary>
            /// admin - backend page
            /// </summary>
            backend = 6


        };
    /// <summary>
    /// The events have no Description attributes and run consecutively from 1 to 43 without gaps,
    /// so ToString yields names such as "OPEN_WALLET".
    /// </summary>
    public enum Events
        {
        undefined = 0,

        OPEN_WALLET=1,
        ADD_FAVOURITE = 2,
        REMOVE_FAVOURITE=3,
        SEARCH_CLOSED=4,
        SEARCH_ACTIVE=5,
        SEARCH_FAVOURITE_MESSAGES=6,
        SEARCH_FAVOURITE_COMPETITIONS=7,
        OPEN_QUESTIONNAIRE=8,
        ANSWER_QUESTIONNAIRE=9,
        PREVIEW_QUESTIONNAIRE=10,
        REVISE_QUESTIONNAIRE=11,
        UPLOAD_ATTACHMENT=12,
        START_QUESTIONNAIRE=13,
        FINISH_QUESTIONNAIRE=14,
        INTERRUPT_QUESTIONNAIRE=15,
        OPEN_TARGET=16,
        OPEN_SCORECARD=17,
        OPEN_TEAM=18,
        LOGIN=19,
        LOGOUTS=20,
        TIME_OUT_LOGOUTS=21,
        SYNC_MOBILE_DATA=22,
        CHECK_NEW_MOBILE_VERSION=23,
        UPDATE_MOBILE_VERSION=24,
        CHANGE_TARGETS=25,
        OPEN_PERSONAL_TARGET=26,
        LOYALTY_LOGIN=27,
        LOYALTY_INVOICE_UPLOAD=28,
        LOYALTY_LOGIN_PAGE_HITS=29,
        LOYALTY_LOGIN_ATTEMPT=30,
        LOYALTY_PROFILE_IMAGE_CHANGE=31,
        OPEN_FLIGHT_PLAN_BACK=32,
        OPEN_FLIGHT_PLAN_FRONT=33,
        OPEN_TASK_FRONT=34,
        OPEN_TASK_DETAILS_FRONT=35,

        OPEN_TEAM_TASK_FRONT = 36,
        OPEN_TEAM_TASK_DETAILS_FRONT = 37,
        OPEN_TEAM_TASK_GROUP_BY_ROLE = 38,
        OPEN_TICKETS_FRONT = 39,
        CREATE_TICKET_FRONT = 40,
        CREATE_TICKET_BACK = 41,
        OPEN_NOTIFICATION_DETAILS_FRONT = 42,
        /// <summary>
        /// This is the highest event value, 43.
        /// </summary>
        OPEN_SFM_FRONT = 43,

        };
}
