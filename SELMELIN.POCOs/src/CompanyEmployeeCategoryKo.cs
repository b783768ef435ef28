/*
 * Builds the Knockout object for an employee category by setting ObjectName and a JavaScript
 * snippet in Extends before AutoMap is called.
 */
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class CompanyEmployeeCategoryKo : KoObject<CompanyEmployeeCategory>
    {
        public CompanyEmployeeCategoryKo()
        {
            ObjectName = "EmployeeCategory";//singular name
            
            // The script replaces code and description with required observables, and their check
            // runs only once this row's rowSaveAttempt, which starts false, or the parent's
            // saveAllAttempt is true, so a newly shown row shows no errors; it expects Data,
            // parent and roollglobal to be in scope.
            Extends =  @"
            self.rowSaveAttempt = ko.observable(false);
            self.code = ko.observable(Data.code).extend({required:{
                        message: roollglobal.getTranslation(""This field is required"", ""This field is required""),
                        onlyIf: function () {
                            return self.rowSaveAttempt() || parent.saveAllAttempt();
                        }
            }});
            self.description = ko.observable(Data.description).extend({required:{
                        message: roollglobal.getTranslation(""This field is required"", ""This field is required""),
                        onlyIf: function () {
                            return self.rowSaveAttempt() || parent.saveAllAttempt();
                        }
            }});";
            AutoMap();
        }
    }
}
