/*
 * Builds a client-side Knockout view model description for CompanyProductBrand. ObjectName names
 * it, and Extends supplies script that adds a rowSaveAttempt flag and required-field rules on code
 * and title. The rules fire only once the row or its parent has attempted a save. AutoMap runs
 * last, after both settings are in place.
 */
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs.Warehouse
{
    public class CompanyProductBrandKo : KoObject<CompanyProductBrand>
    {
        public CompanyProductBrandKo()
        {
            ObjectName = "ProductBrand";

            // The script relies on self, Data, parent and ko being in scope where it runs. The
            // onlyIf rule keeps empty fields from showing errors before any save attempt.
            Extends =
                @"
            self.rowSaveAttempt = ko.observable(false);
            self.code = ko.observable(Data.code).extend({required:{
                        message: ""Code is required"",
                        onlyIf: function () {
                            return self.rowSaveAttempt() || parent.saveAllAttempt();
                        }
            }});
            self.title = ko.observable(Data.title).extend({required:{
                        message: ""Title is required"",
                        onlyIf: function () {
                            return self.rowSaveAttempt() || parent.saveAllAttempt();
                        }
            }});";

            AutoMap();
        }
    }
}
