/*
 * Holds the settings for a data import modal: an entity name, lists of required steps and allowed
 * import types, a template download link and two flags. Instances are built with either
 * constructor or copied with Clone, which copies each value from its argument.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    public class DataImportModalOptions
    {
        public string EntityName { get; set; }
        public List<int> requiredSteps { get; set; }
        public List<int> allowedImportTypes { get; set; }
        public string downloadTemplateURL { get; set; }
        public bool allowOldImportsDownload { get; set; }
        public bool delete_all_previous_data { get; set; }

        public DataImportModalOptions() { }
        public DataImportModalOptions(
            string EntityName,
            List<int> requiredSteps,
            List<int> allowedImportTypes,
            string downloadTemplateURL,
            bool delete_all_previous_data
        )
        {
            this.EntityName = EntityName;
            this.requiredSteps = requiredSteps;
            this.allowedImportTypes = allowedImportTypes;
            this.downloadTemplateURL = downloadTemplateURL;
            this.delete_all_previous_data = delete_all_previous_data;
        }

        /// <summary>
        /// Reads only from opt, not from the instance it is called on. The two lists are assigned
        /// by reference, so the copy and opt share the same List objects, and a change to one list
        /// shows in both.
        /// </summary>
        public DataImportModalOptions Clone(DataImportModalOptions opt)
        {
            DataImportModalOptions newModalOptions = new DataImportModalOptions();

            newModalOptions.EntityName = opt.EntityName;
            newModalOptions.allowedImportTypes = opt.allowedImportTypes;
            newModalOptions.requiredSteps = opt.requiredSteps;
            newModalOptions.downloadTemplateURL = opt.downloadTemplateURL;
            newModalOptions.delete_all_previous_data = opt.delete_all_previous_data;

            return newModalOptions;
        }
    }
}
