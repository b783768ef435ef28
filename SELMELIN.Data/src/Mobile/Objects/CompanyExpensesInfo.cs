/*
 * Gathers a company's expense lookup lists in one object: internal suppliers and their categories,
 * tax categories, vehicles, expense categories, item types, payment types and custom group items.
 * The constructor creates every list empty, so a consumer can enumerate each one straight away; a
 * setter can still assign null. CompanyVehicle comes from the SELMELIN.Data.objects namespace,
 * while the other element types come from this one.
 */
using System.Collections.Generic;
using SELMELIN.Data.objects;

namespace SELMELIN.Data.Mobile.Objects
{
    public class CompanyExpensesInfo
    {
        public CompanyExpensesInfo()
        {
            InternalSuppliers = new List<CompanyInternalSupplierVM>();
            InternalSupplierCategories = new List<CompanyInternalSupplierCategoryVM>();
            CompanyTaxCategories = new List<CompanyTaxCategory>();
            CompanyVehicles = new List<CompanyVehicle>();
            ExpenseCategories = new List<ExpenseCategoryVM>();
            ExpenseItemTypes = new List<ExpenseItemTypeVM>();
            ExpensePaymentTypes = new List<ExpensePaymentTypeVM>();
            CustomGroupItems = new List<CustomGroupItem>();
        }

        public List<CompanyInternalSupplierVM> InternalSuppliers { get; set; }
        public List<CompanyInternalSupplierCategoryVM> InternalSupplierCategories { get; set; }
        public List<CompanyTaxCategory> CompanyTaxCategories { get; set; }
        public List<CompanyVehicle> CompanyVehicles { get; set; }
        public List<ExpenseCategoryVM> ExpenseCategories { get; set; }
        public List<ExpenseItemTypeVM> ExpenseItemTypes { get; set; }
        public List<ExpensePaymentTypeVM> ExpensePaymentTypes { get; set; }
        public List<CustomGroupItem> CustomGroupItems { get; set; }
    }
}
