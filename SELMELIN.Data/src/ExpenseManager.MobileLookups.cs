/*
 * Gathers every lookup list the mobile expense form needs for one company into a single
 * CompanyExpensesInfo, combining CompanyManager queries with this class's own Mobile_ lookups.
 */
using SELMELIN.Data.Mobile.Objects;
using System;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        public CompanyExpensesInfo Mobile_GetCompanyExpensesLookups(int person_id, int company_id)
        {
            try
            {
                // CompanyManager is given this class's db context, so every lookup reads through
                // the same context.
                CompanyManager companyMgr = new CompanyManager(db);

                // The Mobile_ lookups of this class that appear here catch their own errors and
                // return null. One failing list therefore leaves that property null while the
                // others still fill in.
                CompanyExpensesInfo obj = new CompanyExpensesInfo()
                {
                    InternalSuppliers = companyMgr.Mobile_GetCompanyInternalSuppliers(company_id),
                    InternalSupplierCategories = companyMgr.Mobile_GetCompanyInternalSupplierCategories(company_id),
                    CompanyTaxCategories = companyMgr.Mobile_GetCompanyTaxCategories(company_id),
                    CompanyVehicles = companyMgr.Mobile_GetCompanyVehicles(company_id),
                    ExpenseCategories = Mobile_GetExpenseCategories(company_id),
                    ExpenseItemTypes = Mobile_GetExpenseItemTypes(person_id, company_id),
                    ExpensePaymentTypes = Mobile_GetExpensePaymentTypes(company_id),
                    CustomGroupItems = Mobile_GetCustomGroupItems(company_id),
                };
    
                // Only an exception that escapes a sub-lookup reaches the catch, which replaces
                // the whole object with null.
                return obj;  
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:Mobile_GetCompanyExpensesLookups", "");
                return null;
            }
        }
    }
}
