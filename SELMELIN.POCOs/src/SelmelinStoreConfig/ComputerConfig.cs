/*
 * Holds a store installation's settings as serializable sections and merges an override set into a
 * base set. SelmelinStoreInstallationConfig.OverwriteNonDefaults hands each non-null source
 * section to the matching section's own OverwriteNonDefaults. In those section methods, a source
 * value replaces the current one only when it is "set": strings must be non-null and non-empty,
 * ints must be greater than 0, and lists must be non-null with at least one item. Most sections
 * also have copy constructors that copy their fields one by one.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.SelmelinStoreConfig
{
    #region Base Containers
    [Serializable]
    public class SelmelinStoreInstallationConfig
    {
        public SystemConfig SystemDetails { get; set; }
        public ScorecardsConfig Scorecards { get; set; }
        public MyTasksConfig MyTasks { get; set; }
        public ExcelTemplateConfig Templates { get; set; }
        public TicketsConfig Tickets { get; set; }
        public QuestionnairesConfig Questionnaires { get; set; }

        #region OverwriteNonDefaults()
        /// <summary>
        /// The current instance's sections are called directly, so every section that the source
        /// supplies must already be non-null here, or a NullReferenceException is thrown.
        /// </summary>
        public void OverwriteNonDefaults(SelmelinStoreInstallationConfig source)
        {
            // A null source leaves every setting unchanged.
            if (source == null) return;

            // A null section in the source is skipped, and the matching current section keeps all
            // its values.
            if (source.SystemDetails != null)
                this.SystemDetails.OverwriteNonDefaults(source.SystemDetails);
            if (source.Scorecards != null)
                this.Scorecards.OverwriteNonDefaults(source.Scorecards);
            if (source.MyTasks != null)
                this.MyTasks.OverwriteNonDefaults(source.MyTasks);
            if (source.Templates != null)
                this.Templates.OverwriteNonDefaults(source.Templates);
            if (source.Tickets != null)
                this.Tickets.OverwriteNonDefaults(source.Tickets);
            if (source.Questionnaires != null)
                this.Questionnaires.OverwriteNonDefaults(source.Questionnaires);

        }
        #endregion
    } 
    #endregion

    #region Structure Containers
    [Serializable]
    public class SystemConfig
    {
        //Properties
        public string LoginPageLogo { get; set; }
        public string IndexPageLogo { get; set; }

        //Constructors
        public SystemConfig()
        {
        }

        /// <summary>
        /// Copies each field from data, which must not be null. Strings are immutable, so sharing
        /// them is harmless.
        /// </summary>
        public SystemConfig(SystemConfig data)
        {
            this.LoginPageLogo = data.LoginPageLogo;
            this.IndexPageLogo = data.IndexPageLogo;
        }

        /// <summary>
        /// For example, if this has LoginPageLogo "a" and the source has "", the value stays "a".
        /// If the source has "b", it becomes "b".
        /// </summary>
        public void OverwriteNonDefaults(SystemConfig source)
        {
            if (!string.IsNullOrEmpty(source.LoginPageLogo))
                this.LoginPageLogo = source.LoginPageLogo;

            if (!string.IsNullOrEmpty(source.IndexPageLogo))
                this.IndexPageLogo = source.IndexPageLogo;
        }
    }

    //Estructura de valores
    [Serializable]
    public class ScorecardsConfig
    {
        //Properties
        public int ActiveFiscalPeriod { get; set; }

        //Constructors
        public ScorecardsConfig()
        {
        }

        public ScorecardsConfig(ScorecardsConfig data)
        {
            this.ActiveFiscalPeriod = data.ActiveFiscalPeriod;
        }

        /// <summary>
        /// Only positive periods overwrite. A source value of 0 or less cannot clear or lower a
        /// configured period: 5 against 0 stays 5, and 5 against 7 becomes 7.
        /// </summary>
        public void OverwriteNonDefaults(ScorecardsConfig source)
        {
            if (source.ActiveFiscalPeriod > 0)
                this.ActiveFiscalPeriod = source.ActiveFiscalPeriod;
        }
    }

    [Serializable]
    public class MyTasksConfig
    {
        //Properties
        public int value_one { get; set; }

        //Constructors
        public MyTasksConfig()
        {
        }

        public MyTasksConfig(MyTasksConfig data)
        {
            this.value_one = data.value_one;
        }

        /// <summary>
        /// The same positive-only rule as ScorecardsConfig applies, so 0 from the source never
        /// resets value_one.
        /// </summary>
        public void OverwriteNonDefaults(MyTasksConfig source)
        {
            if (source.value_one > 0)
                this.value_one = source.value_one;
        }
    }

    [Serializable]
    public class ExcelTemplateConfig
    {
        //Properties
        public string SimpleTicketTemplate { get; set; }

        //Constructors
        public ExcelTemplateConfig()
        {
        }

        public ExcelTemplateConfig(ExcelTemplateConfig data)
        {
            this.SimpleTicketTemplate = data.SimpleTicketTemplate;
        }

        public void OverwriteNonDefaults(ExcelTemplateConfig source)
        {
            if (!string.IsNullOrEmpty(source.SimpleTicketTemplate))
                this.SimpleTicketTemplate = source.SimpleTicketTemplate;
        }
    }

    [Serializable]
    public class TicketsConfig
    {
        //Properties
        public int Upfolder { get; set; }
        public int DownFolder { get; set; }
        public int custom_status { get; set; }
        public string role_code { get; set; }

        //Constructors
        public TicketsConfig()
        {
        }

        public TicketsConfig(TicketsConfig data)
        {
            this.Upfolder = data.Upfolder;
            this.DownFolder = data.DownFolder;
            this.custom_status = data.custom_status;
            this.role_code = data.role_code;
        }

        /// <summary>
        /// Each field is checked on its own, so a source can override only some fields. For
        /// example, Upfolder 7 with DownFolder 0 changes Upfolder and leaves DownFolder as it was.
        /// </summary>
        public void OverwriteNonDefaults(TicketsConfig source)
        {
            if (source.Upfolder > 0)
                this.Upfolder = source.Upfolder;

            if (source.DownFolder > 0)
                this.DownFolder = source.DownFolder;

            if (source.custom_status > 0)
                this.custom_status = source.custom_status;

            if(!string.IsNullOrEmpty(source.role_code))
                this.role_code = source.role_code;
        }
    }

    [Serializable]
    public class QuestionnairesConfig
    {
        //Properties
        public List<SettingsEvaluationConfig> SettingsEvaluation { get; set; }

        /// <summary>
        /// The whole list is replaced, not merged item by item. After the call, this and source
        /// share the same List instance, so a later change through either one shows in both.
        /// </summary>
        public void OverwriteNonDefaults(QuestionnairesConfig source)
        {
            // An empty source list counts as unset and keeps the current list.
            if (source.SettingsEvaluation != null && source.SettingsEvaluation.Count > 0)
                this.SettingsEvaluation = source.SettingsEvaluation;
        }
    }

    /// <summary>
    /// One entry of evaluation branding, keyed by company_id: logo paths and bar colours held as
    /// strings.
    /// </summary>
    [Serializable]
    public class SettingsEvaluationConfig
    {
        //Properties
        public int company_id { get; set; }
        public string bar_logo_path { get; set; }
        public string sidebar_logo_path { get; set; }
        public string header_bar_color { get; set; }
        public string section_bar_color { get; set; }
        public string subsection_bar_color { get; set; }
    }
    #endregion
}
