/*
 * Keeps a company's product catalog and its groups, categories, subcategories and brands, handles
 * product pictures, and imports products in bulk from Excel workbooks. Record saves, deletes and
 * list reads use SQLExecute with a new connection per call, while searches, lookups and the import
 * use the shared Entity Framework context. Add/update helpers stamp the caller's company and user,
 * then insert when the id is zero and upsert otherwise. Delete helpers for classifications refuse
 * while dependent records exist. The import runs as: store the workbook, open an attempt, preview
 * a row, validate and log rejects, then import. Errors are mostly logged and returned as null,
 * false or empty results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using System.Data;
using System.Data.Entity.Core.Objects;
using System.Data.Entity;
using System.IO;
using System.Web;
using System.Drawing;
using C1.C1Excel;
using SELMELIN.Data.EntityModels;
using System.Reflection;
using System.Linq.Expressions;
using System.Data.Entity.Validation;
using System.Dynamic;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using SELMELIN.Data.Data_Helpers;
using Binarytree.Data;
using SELMELIN.POCOs.Warehouse;
using SELMELIN.Utilities;



namespace SELMELIN.Data
{
    /// <summary>
    /// An instance is bound to one ApplicationDbContext for its lifetime. Entities returned by the
    /// Entity Framework methods here are tracked by that context, and a later SaveChanges from any
    /// of these methods writes every pending change on them.
    /// </summary>
    public class warehouseManager
    {
        #region Data Management

        /// <summary>
        /// Every Entity Framework query and SaveChanges in this class goes through this context. A
        /// method that calls SaveChanges also commits any other pending changes the context is
        /// tracking, including ones made by the helper managers that share it.
        /// </summary>
        private SELMELIN.Data.Entity.ApplicationDbContext db { get; set; }

        public warehouseManager(SELMELIN.Data.Entity.ApplicationDbContext dbCtx)
        {
            this.db = dbCtx;

            //create data managers that use the same
            //dbContext as the main class

            personMng = new PersonManager(this.db);
            companyMng = new CompanyManager(this.db);
        }

        /// <summary>
        /// personMng turns a username into a company id; SearchProducts and SearchProductsPaged
        /// call it before every search, so the search is scoped to the caller's company.
        /// </summary>
        private PersonManager personMng { get; set; }
        private CompanyManager companyMng { get; set; }

        #endregion


        #region Private

        /// <summary>
        /// Counts products that still reference a classification record and turns the count into a
        /// message for the delete helpers. type picks the column to filter: 1 product_group, 2
        /// product_category, 3 product_subcategory, 4 product_brand; any other value returns ""
        /// without querying. "" means no dependency was found, including when id is 0 or the lookup
        /// throws. Otherwise the text is the row count, e.g. three matching products give "3
        /// products".
        /// </summary>
        private string CheckForProductConnection(int id, int type)
        {
            try
            {
                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    quickFilter = new List<FilterNode>()
                };
                switch (type)
                {
                    case 1:
                        pe.filter.Add(new FilterNode(id.ToString(), "product_group", "equals", ""));
                        break;
                    case 2:
                        pe.filter.Add(new FilterNode(id.ToString(), "product_category", "equals", ""));
                        break;
                    case 3:
                        pe.filter.Add(new FilterNode(id.ToString(), "product_subcategory", "equals", ""));
                        break;
                    case 4:
                        pe.filter.Add(new FilterNode(id.ToString(), "product_brand", "equals", ""));
                        break;
                    default:
                        return "";
                }

                List<CompanyProduct> result = new List<CompanyProduct>();
                // Each SQLExecute is built from ConnectionHelpers connection info and disposed by
                // the using block, so this query runs on its own connection, separate from the db
                // context.
                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = sqlE.Select<CompanyProduct>(pe.GetExtender<CompanyProduct>());
                    // An id of 0 stands for a record that was never saved, so it never reports a
                    // dependency, even if rows hold 0 in the filtered column.
                    if (result.Count == 0 || id == 0) { return ""; }

                    return result.Count + " products";
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:CheckForProductConnection", "Id: " + id + " | Type: " + type);
                return "";
            }


        }

        /// <summary>
        /// Reports categories whose parent_group equals id, as "N categories", so
        /// DeleteProductGroup can refuse to remove a group that still has categories. "" is
        /// returned when none match, when id is 0, or when the lookup throws.
        /// </summary>
        private string CheckForCategoryConnection(int id)
        {
            try
            {
                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    quickFilter = new List<FilterNode>()
                };
                pe.filter.Add(new FilterNode(id.ToString(), "parent_group", "equals", ""));

                List<CompanyProductCategory> result = new List<CompanyProductCategory>();
                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = sqlE.Select<CompanyProductCategory>(pe.GetExtender<CompanyProductCategory>());
                }
                if (result.Count() == 0 || id == 0) { return ""; }

                return result.Count() + " categories";
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:CheckForCategoryConnection", "Id: " + id);
                return "";
            }


        }

        /// <summary>
        /// Reports subcategories whose parent_category equals id, for DeleteProductCategory. An
        /// empty string means none were found, id was 0, or the query failed and was logged.
        /// </summary>
        private string CheckForSubcategoryConnection(int id)
        {
            try
            {
                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    quickFilter = new List<FilterNode>()
                };
                pe.filter.Add(new FilterNode(id.ToString(), "parent_category", "equals", ""));


                List<CompanyProductSubcategory> result = new List<CompanyProductSubcategory>();
                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = sqlE.Select<CompanyProductSubcategory>(pe.GetExtender<CompanyProductSubcategory>());
                }
                if (result.Count() == 0 || id == 0) { return ""; }

                return result.Count() + " subcategories";
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:CheckForSubcategoryConnection", "Id: " + id);
                return "";
            }


        }

        /// <summary>
        /// Counts group records whose parent_subcategory equals id, for DeleteProductSubcategory.
        /// It follows the same rules as the other checks: "" for no match, id 0 or a logged
        /// failure, otherwise a count followed by a label.
        /// </summary>
        private string CheckForGroupConnection(int id)
        {
            try
            {
                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    quickFilter = new List<FilterNode>()
                };
                pe.filter.Add(new FilterNode(id.ToString(), "parent_subcategory", "equals", ""));


                List<CompanyProductGroup> result = new List<CompanyProductGroup>();
                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = sqlE.Select<CompanyProductGroup>(pe.GetExtender<CompanyProductGroup>());
                }
                if (result.Count() == 0 || id == 0) { return ""; }

                return result.Count() + " subcategories";
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:CheckForSubcategoryConnection", "Id: " + id);
                return "";
            }


        }

        #endregion

        #region Public Products


        /// <summary>
        /// product_id 0 marks a new record and goes to AddProduct; any other id goes to
        /// UpdateProduct. The result is the object returned by the chosen method, and null signals
        /// failure, so callers should use the return value rather than the argument they passed.
        /// </summary>
        public CompanyProduct AddUpdateProduct(CompanyProduct productInfo, LoginInfo LoginUser)
        {
            try
            {
                if (productInfo.product_id == 0)
                {
                    productInfo = AddProduct(productInfo, LoginUser);
                }
                else
                {
                    productInfo = UpdateProduct(productInfo, LoginUser);
                }
                return productInfo;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateProduct", productInfo.product_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Overwrites company_id and both creation and update audit fields from the logged-in user
        /// before inserting. Values the caller set for these fields are ignored, which keeps the
        /// record inside the caller's company. create_date and last_update come from separate
        /// DateTime.Now reads and can differ by a few ticks.
        /// </summary>
        public CompanyProduct AddProduct(CompanyProduct productInfo, LoginInfo LoginUser)
        {
            try
            {

                productInfo.company_id = LoginUser.company;
                productInfo.create_date = DateTime.Now;
                productInfo.create_user = LoginUser.person_id;
                productInfo.last_update = DateTime.Now;
                productInfo.last_user = LoginUser.person_id;


                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlE.Insert<CompanyProduct>(productInfo);
                }


            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:updateProductProperties", productInfo.ToString());
                return null;
            }
        }

        /// <summary>
        /// Refreshes only company_id, last_user and last_update before the UpSert. create_user and
        /// create_date are passed through unchanged from the argument, so the caller must send the
        /// stored values for them along with the edited fields.
        /// </summary>
        public CompanyProduct UpdateProduct(CompanyProduct productInfo, LoginInfo LoginUser)
        {

            try
            {
                productInfo.company_id = LoginUser.company;
                productInfo.create_date = productInfo.create_date;
                productInfo.last_user = LoginUser.person_id;
                productInfo.last_update = DateTime.Now;
                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlE.UpSert<CompanyProduct>(productInfo);
                }


            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:updateProductProperties", productInfo.ToString());
                return null;
            }
        }

        /// <summary>
        /// Saves items one at a time in input order. AddUpdateProduct catches its own errors, so a
        /// failed item appears as null at the same index and does not stop the rest. A null list
        /// throws inside the foreach and the method returns null.
        /// </summary>
        public List<CompanyProduct> AddUpdateProducts(List<CompanyProduct> Info, LoginInfo LoginUser)
        {
            try
            {
                List<CompanyProduct> finalInfo = new List<CompanyProduct>();

                foreach (CompanyProduct info in Info)
                {
                    CompanyProduct infoTemp = AddUpdateProduct(info, LoginUser);
                    finalInfo.Add(infoTemp);
                }
                return finalInfo;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateProducts", LoginUser.person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Deletes with no dependency check. True only means SQLExecute.Delete did not throw; a
        /// failure is logged and returns false.
        /// </summary>
        public Boolean DeleteProduct(CompanyProduct productInfo)
        {
            try
            {
                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    sqlE.Delete<CompanyProduct>(productInfo);

                }
                return true;


            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:deleteProduct", productInfo.product_id.ToString());
                return false;
            }
        }


        //==== Product Pictures
        public Stream GetProductPicture(string product_id)
        {
            try
            {
                // The product is looked up by its id passed as text, only to read image_link; the
                // picture files themselves live under the application's Images/content/Products
                // folder.
                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "product_id", mark = "equals", value = product_id.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                List<CompanyProduct> product = new List<CompanyProduct>();
                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    product = sqlE.Select<CompanyProduct>(pe.GetExtender<CompanyProduct>());
                }

                // Any failure opening the product image falls back to the shared placeholder
                // picture. This covers no matching product (FirstOrDefault gives null), an empty
                // link or a missing file. If the placeholder cannot be opened either, the outer
                // catch logs and returns null. The caller owns the returned FileStream and must
                // dispose it.
                try
                {
                    return new FileStream
                    (
                        AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/Products/" + product.FirstOrDefault().image_link, FileMode.Open, FileAccess.Read
                    );
                }
                catch (Exception)
                {
                    return new FileStream
                    (
                        AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_avatar.jpg", FileMode.Open, FileAccess.Read
                    );
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:GetProductPicture", product_id);
                return null;
            }
        }

        /// <summary>
        /// Decodes the upload as an image and writes three JPEG files under
        /// ~/Images/content/Products: the main one, a thumb_ copy and an icon_ copy, passing 100,
        /// 50 and 25 to ImageUtilities.SaveJpeg. gen_filename is handed back through ref for the
        /// caller to record. A live HttpContext is needed because the folder is resolved with
        /// Server.MapPath.
        /// </summary>
        public Boolean SaveProductPicture(string product_id, Stream instream, string filename, ref string gen_filename)
        {

            // Keeps only the part after the last backslash, so a path sent by a browser such as
            // C:\pics\shoe.jpg becomes shoe.jpg. With no backslash, LastIndexOf gives -1, iend
            // becomes 0, and the whole name is kept. This runs outside the try, so a null filename
            // throws to the caller.
            int iend = filename.LastIndexOf("\\") + 1;
            filename = filename.Substring(iend, filename.Length - iend);



            try
            {

                // Rewinds the stream so decoding starts at the first byte no matter where earlier
                // reads left it. A stream that cannot seek throws here and the method returns
                // false.
                instream.Position = 0;
                Image image = Image.FromStream(instream);

                // Prefixing DateTime.Now.Ticks keeps repeated uploads of the same name from
                // overwriting each other, e.g. shoe.jpg becomes <ticks>_shoe.jpg. gen_filename is
                // set before any file is written, so after a failed save the caller still sees the
                // generated name even though the method returns false.
                string tick_count = DateTime.Now.Ticks.ToString();
                gen_filename = tick_count + "_" + filename;

                ImageUtilities.SaveJpeg(HttpContext.Current.Server.MapPath("~/Images/content/Products/") + gen_filename, image, 100);
                ImageUtilities.SaveJpeg(HttpContext.Current.Server.MapPath("~/Images/content/Products/") + "thumb_" + gen_filename, image, 50);
                ImageUtilities.SaveJpeg(HttpContext.Current.Server.MapPath("~/Images/content/Products/") + "icon_" + gen_filename, image, 25);
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:SaveProductPicture", product_id);
                return false;
            }
        }




        #endregion

        #region Public Product Group


        /// <summary>
        /// group_id 0 routes to AddProductGroup and any other value to UpdateProductGroup. Null
        /// from either one means the save failed and was logged.
        /// </summary>
        public CompanyProductGroup AddUpdateProductGroup(CompanyProductGroup productInfo, LoginInfo LoginUser)
        {
            try
            {

                if (productInfo.group_id == 0)
                {
                    productInfo = AddProductGroup(productInfo, LoginUser);
                }
                else
                {
                    productInfo = UpdateProductGroup(productInfo, LoginUser);
                }
                return productInfo;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateProduct", productInfo.group_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Same stamping as AddProduct: company and creator come from the login, not from the
        /// argument, before the record is inserted.
        /// </summary>
        public CompanyProductGroup AddProductGroup(CompanyProductGroup productInfo, LoginInfo LoginUser)
        {
            try
            {
                productInfo.company_id = LoginUser.company;
                productInfo.create_user = LoginUser.person_id;
                productInfo.last_user = LoginUser.person_id;
                productInfo.last_update = DateTime.Now;
                productInfo.create_date = DateTime.Now;

                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlE.Insert<CompanyProductGroup>(productInfo);
                }

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:updateProductProperties", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// Keeps create_user and create_date from the argument and refreshes only the company and
        /// last-change fields before the UpSert.
        /// </summary>
        public CompanyProductGroup UpdateProductGroup(CompanyProductGroup productInfo, LoginInfo LoginUser)
        {

            try
            {
                productInfo.company_id = LoginUser.company;
                productInfo.last_user = LoginUser.person_id;
                productInfo.last_update = DateTime.Now;

                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlE.UpSert<CompanyProductGroup>(productInfo);
                }

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:updateProduct", productInfo.group_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Saves groups one by one in order; a failed item shows as null at its index, and a null
        /// list makes the method return null.
        /// </summary>
        public List<CompanyProductGroup> AddUpdateProductGroups(List<CompanyProductGroup> Info, LoginInfo LoginUser)
        {
            try
            {
                List<CompanyProductGroup> finalInfo = new List<CompanyProductGroup>();

                foreach (CompanyProductGroup info in Info)
                {
                    CompanyProductGroup infoTemp = AddUpdateProductGroup(info, LoginUser);
                    finalInfo.Add(infoTemp);
                }
                return finalInfo;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateProductGroups", LoginUser.person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns every group whose company_id matches, as a possibly empty list; null means the
        /// query threw.
        /// </summary>
        public List<CompanyProductGroup> GetProductGroups(int company_id)
        {

            try
            {

                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "company_id", mark = "equals", value = company_id.ToString() } },
                    quickFilter = new List<FilterNode>()
                };

                List<CompanyProductGroup> groups = new List<CompanyProductGroup>();
                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    groups = sqlE.Select<CompanyProductGroup>(pe.GetExtender<CompanyProductGroup>());
                }
                return groups;

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScopeType", company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Both dependency checks run before anything is deleted: products whose product_group is
        /// this group, and categories whose parent_group is this group. Each non-empty message is
        /// added and blocks the delete, e.g. ["4 products", "2 categories"]. An empty result means
        /// the delete was attempted; if it throws, the exception is logged and the same empty list
        /// is returned. A check that fails itself returns "", so it does not block.
        /// </summary>
        public List<string> DeleteProductGroup(CompanyProductGroup productInfo)
        {
            List<string> errors = new List<string>();

            string productError = CheckForProductConnection(productInfo.group_id, 1);
            string categoryError = CheckForCategoryConnection(productInfo.group_id);

            if (productError != "") { errors.Add(productError); }
            if (categoryError != "") { errors.Add(categoryError); }

            if (errors.Count() == 0)
            {
                try
                {
                    using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        sqlE.Delete<CompanyProductGroup>(productInfo);
                    }
                    return errors;

                }
                catch (Exception e)
                {
                    ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:deleteProduct", productInfo.group_id.ToString());
                    return errors;
                }
            }
            else
            {
                return errors;
            }

        }


        #endregion

        #region Public Product Category


        /// <summary>
        /// category_id 0 means a new category, saved through AddProductCategory; otherwise
        /// UpdateProductCategory upserts it. Null signals a logged failure.
        /// </summary>
        public CompanyProductCategory AddUpdateProductCategory(CompanyProductCategory Info, LoginInfo LoginUser)
        {
            try
            {
                if (Info.category_id == 0)
                {
                    Info = AddProductCategory(Info, LoginUser);
                }
                else
                {
                    Info = UpdateProductCategory(Info, LoginUser);
                }
                return Info;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateCategory", Info.category_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Stamps company, creator and both dates from the login before inserting, so categories
        /// always belong to the caller's company.
        /// </summary>
        public CompanyProductCategory AddProductCategory(CompanyProductCategory productInfo, LoginInfo LoginUser)
        {
            try
            {


                productInfo.company_id = LoginUser.company;
                productInfo.create_user = LoginUser.person_id;
                productInfo.last_user = LoginUser.person_id;
                productInfo.last_update = DateTime.Now;
                productInfo.create_date = DateTime.Now;

                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlE.Insert<CompanyProductCategory>(productInfo);
                }


            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:updateProductProperties", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// Refreshes company, last_user and last_update and keeps the creation fields from the
        /// argument before the UpSert.
        /// </summary>
        public CompanyProductCategory UpdateProductCategory(CompanyProductCategory productInfo, LoginInfo LoginUser)
        {

            try
            {
                productInfo.last_update = DateTime.Now;
                productInfo.company_id = LoginUser.company;
                productInfo.last_user = LoginUser.person_id;
                productInfo.last_update = DateTime.Now;
                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlE.UpSert<CompanyProductCategory>(productInfo);
                }

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:updateProduct", productInfo.category_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Saves categories one by one; each failure leaves null at its position, and a null list
        /// returns null.
        /// </summary>
        public List<CompanyProductCategory> AddUpdateProductCategories(List<CompanyProductCategory> Info, LoginInfo LoginUser)
        {
            try
            {
                List<CompanyProductCategory> finalInfo = new List<CompanyProductCategory>();

                foreach (CompanyProductCategory info in Info)
                {
                    CompanyProductCategory infoTemp = AddUpdateProductCategory(info, LoginUser);
                    finalInfo.Add(infoTemp);
                }
                return finalInfo;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateProduct", "apsijio");
                return null;
            }
        }

        /// <summary>
        /// Blocks the delete while products use this category (product_category) or subcategories
        /// point to it (parent_category). The returned list holds one message per blocking kind. An
        /// empty list means the delete was tried, and a failure during the delete is only logged.
        /// </summary>
        public List<string> DeleteProductCategory(CompanyProductCategory productInfo)
        {
            List<string> errors = new List<string>();
            string productError = CheckForProductConnection(productInfo.category_id, 2);
            string subcategoryError = CheckForSubcategoryConnection(productInfo.category_id);

            if (productError != "") { errors.Add(productError); }
            if (subcategoryError != "") { errors.Add(subcategoryError); }

            if (errors.Count() == 0)
            {
                try
                {
                    using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        sqlE.Delete<CompanyProductCategory>(productInfo);
                    }
                    return errors;

                }
                catch (Exception e)
                {
                    ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:deleteProductCategory", productInfo.category_id.ToString());
                    return errors;
                }
            }
            else
            {
                return errors;
            }

        }


        #endregion

        #region Public Product Subcategory


        /// <summary>
        /// subcategory_id 0 selects AddProductSubcategory; any other id selects
        /// UpdateProductSubcategory. The result of the chosen method is returned, or null after a
        /// logged error.
        /// </summary>
        public CompanyProductSubcategory AddUpdateProductSubcategory(CompanyProductSubcategory productInfo, LoginInfo LoginUser)
        {
            try
            {

                if (productInfo.subcategory_id == 0)
                {
                    productInfo = AddProductSubcategory(productInfo, LoginUser);
                }
                else
                {
                    productInfo = UpdateProductSubcategory(productInfo, LoginUser);
                }
                return productInfo;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateProduct", productInfo.subcategory_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Company, creator and timestamps are taken from the login and the clock before the
        /// insert, overriding whatever the caller set.
        /// </summary>
        public CompanyProductSubcategory AddProductSubcategory(CompanyProductSubcategory productInfo, LoginInfo LoginUser)
        {
            try
            {

                productInfo.company_id = LoginUser.company;
                productInfo.create_user = LoginUser.person_id;
                productInfo.last_user = LoginUser.person_id;
                productInfo.last_update = DateTime.Now;
                productInfo.create_date = DateTime.Now;

                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlE.Insert<CompanyProductSubcategory>(productInfo);
                }


            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddProductSubcategory", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// Only company, last_user and last_update are refreshed before the UpSert; creation fields
        /// come from the argument.
        /// </summary>
        public CompanyProductSubcategory UpdateProductSubcategory(CompanyProductSubcategory productInfo, LoginInfo LoginUser)
        {

            try
            {
                productInfo.last_update = DateTime.Now;
                productInfo.company_id = LoginUser.company;
                productInfo.last_user = LoginUser.person_id;
                productInfo.last_update = DateTime.Now;
                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlE.UpSert<CompanyProductSubcategory>(productInfo);
                }

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:UpdateProductSubcategory", productInfo.subcategory_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Batch version: items are saved in order, failures appear as null at their index, and a
        /// null list returns null.
        /// </summary>
        public List<CompanyProductSubcategory> AddUpdateProductSubcategories(List<CompanyProductSubcategory> Info, LoginInfo LoginUser)
        {
            try
            {
                List<CompanyProductSubcategory> finalInfo = new List<CompanyProductSubcategory>();

                foreach (CompanyProductSubcategory info in Info)
                {
                    CompanyProductSubcategory infoTemp = AddUpdateProductSubcategory(info, LoginUser);
                    finalInfo.Add(infoTemp);
                }
                return finalInfo;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateProductSubcategories", LoginUser.person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Blocks the delete while products reference this subcategory (product_subcategory) or
        /// group records name it as parent_subcategory. Messages are collected as in
        /// DeleteProductGroup, and an empty list means the delete was attempted.
        /// </summary>
        public List<string> DeleteProductSubcategory(CompanyProductSubcategory productInfo)
        {
            List<string> errors = new List<string>();
            string productError = CheckForProductConnection(productInfo.subcategory_id, 3);
            string groupError = CheckForGroupConnection(productInfo.subcategory_id);

            if (productError != "") { errors.Add(productError); }
            if (groupError != "") { errors.Add(groupError); }

            if (errors.Count() == 0)
            {

                try
                {
                    using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        sqlE.Delete<CompanyProductSubcategory>(productInfo);
                    }
                    return errors;

                }
                catch (Exception e)
                {
                    ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:deleteSubcategory", productInfo.subcategory_id.ToString());
                    return errors;
                }

            }
            else
            {
                return errors;
            }


        }

        #endregion
        #region Public Product Brand

        /// <summary>
        /// brand_id 0 means a new brand for AddProductBrand; otherwise UpdateProductBrand upserts
        /// it. The error log records both description and id so a failing brand can be identified.
        /// </summary>
        public CompanyProductBrand AddUpdateProductBrand(CompanyProductBrand brandInfo, LoginInfo LoginUser)
        {
            try
            {
                if (brandInfo.brand_id == 0)
                {
                    brandInfo = AddProductBrand(brandInfo, LoginUser);
                }
                else
                {
                    brandInfo = UpdateProductBrand(brandInfo, LoginUser);
                }
                return brandInfo;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateProductBrand", "Description:" + brandInfo.description + " | BrandID:" + brandInfo.brand_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Stamps the brand with the caller's company, creator and timestamps before inserting it.
        /// </summary>
        public CompanyProductBrand AddProductBrand(CompanyProductBrand productInfo, LoginInfo LoginUser)
        {
            try
            {

                productInfo.company_id = LoginUser.company;
                productInfo.create_user = LoginUser.person_id;
                productInfo.last_user = LoginUser.person_id;
                productInfo.last_update = DateTime.Now;
                productInfo.create_date = DateTime.Now;

                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlE.Insert<CompanyProductBrand>(productInfo);
                }


            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddProductBrand", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// Refreshes company, last_user and last_update only; creation fields pass through from the
        /// argument to the UpSert.
        /// </summary>
        public CompanyProductBrand UpdateProductBrand(CompanyProductBrand productInfo, LoginInfo LoginUser)
        {

            try
            {


                productInfo.company_id = LoginUser.company;
                productInfo.last_user = LoginUser.person_id;
                productInfo.last_update = DateTime.Now;
                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlE.UpSert<CompanyProductBrand>(productInfo);
                }

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:UpdateProductBrand", productInfo.brand_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Saves brands one by one in input order, with null at the index of each failed item and
        /// null for a null list.
        /// </summary>
        public List<CompanyProductBrand> AddUpdateProductBrands(List<CompanyProductBrand> Info, LoginInfo LoginUser)
        {
            try
            {
                List<CompanyProductBrand> finalInfo = new List<CompanyProductBrand>();

                foreach (CompanyProductBrand info in Info)
                {
                    CompanyProductBrand infoTemp = AddUpdateProductBrand(info, LoginUser);
                    finalInfo.Add(infoTemp);
                }
                return finalInfo;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:AddUpdateProductBrands", LoginUser.person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Brands have only one dependency check: products whose product_brand is this brand. Any
        /// product found blocks the delete and its message is returned; an empty list means the
        /// delete was attempted.
        /// </summary>
        public List<string> DeleteProductBrand(CompanyProductBrand productInfo)
        {
            List<string> errors = new List<string>();
            string productError = CheckForProductConnection(productInfo.brand_id, 4);

            if (productError != "") { errors.Add(productError); }

            if (errors.Count() == 0)
            {

                try
                {
                    using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        sqlE.Delete<CompanyProductBrand>(productInfo);
                    }
                    return errors;

                }
                catch (Exception e)
                {
                    ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:deleteBrand", productInfo.brand_id.ToString());
                    return errors;
                }

            }
            else
            {
                return errors;
            }


        }

        /// <summary>
        /// Finds the brand by code, lowercased before filtering, within the given company, and
        /// stores img in brand_logo through SQLExecute.Update. The Select overload called with true
        /// returns a single CompanyProductBrand here. If no brand matches, setting brand_logo
        /// throws, and the method logs and returns null.
        /// </summary>
        public CompanyProductBrand SaveProductBrandLogo(string img, string code, int personID, int companyID)
        {

            try
            {

                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "code", mark = "equals", value = code.ToLower() },
                                    new FilterNode() {key = "company_id", mark="equals", value = companyID.ToString()}},
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                CompanyProductBrand brand = null;
                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    brand = sqlE.Select<CompanyProductBrand>(pe.GetExtender<CompanyProductBrand>(), true);
                    brand.brand_logo = img;
                    return sqlE.Update<CompanyProductBrand>(brand);
                }

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:SaveProductBrandLogo", "Code:" + code);
                return null;
            }
        }



        /// <summary>
        /// Matches code case-insensitively within the company using raw SQL. Single quotes are
        /// doubled, so it's becomes it''s inside the literal, and a null code becomes an empty
        /// string. With no match, FirstOrDefault gives null, reading brand_logo throws, and the
        /// method logs and returns null.
        /// </summary>
        public String GetProductBrandLogo(string code, int companyID)
        {
            try
            {

                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlE.Query<CompanyProductBrand>("SELECT * FROM company_product_brand WHERE company_id =" + companyID.ToString() + " AND lower(code)=lower('" + (code ?? "").Replace("'", "''") + "')").FirstOrDefault().brand_logo;
                }

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:GetProductBrandLogo", "Code:" + code + " | CompanyID: " + companyID.ToString());
                return null;
            }
        }


        /// <summary>
        /// Returns all brands of the company through the same single company_id equality filter
        /// used by the other list readers; null means the query threw.
        /// </summary>
        public List<CompanyProductBrand> GetProductBrands(int company_id)
        {

            try
            {

                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "company_id", mark = "equals", value = company_id.ToString() } },
                    quickFilter = new List<FilterNode>()
                };
                List<CompanyProductBrand> status = new List<CompanyProductBrand>();
                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    status = sqlE.Select<CompanyProductBrand>(pe.GetExtender<CompanyProductBrand>());
                }
                return status;

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScopeType", company_id.ToString());
                return null;
            }
        }


        #endregion

        #region Not Updated

        /// <summary>
        /// Reads every category of the company through SQLExecute; the result list may be empty,
        /// and null means an exception was logged.
        /// </summary>
        public List<CompanyProductCategory> GetProductCategories(int company_id)
        {

            try
            {

                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "company_id", mark = "equals", value = company_id.ToString() } },
                    quickFilter = new List<FilterNode>()
                };

                List<CompanyProductCategory> status = new List<CompanyProductCategory>();
                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    status = sqlE.Select<CompanyProductCategory>(pe.GetExtender<CompanyProductCategory>());
                }
                return status;

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScope", company_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Projects each subcategory of the company into a dropdown pair, subcategory_id as value
        /// and code as text, with one raw SQL query instead of loading full records. company_id is
        /// an int, so only digits are appended to the statement.
        /// </summary>
        public List<Generic_DropdownList> GetProductSubcategoriesNew(int company_id)
        {

            try
            {
                var test = new List<Generic_DropdownList>();
                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    test = sqlE.Query<Generic_DropdownList>("select subcategory_id as value, code as text from company_product_subcategory where company_id = " + company_id);
                }
                return test;

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetProductSubcategoriesNew", company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Full subcategory records of the company, filtered on company_id alone, with null on a
        /// logged error.
        /// </summary>
        public List<CompanyProductSubcategory> GetProductSubcategories(int company_id)
        {

            try
            {

                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "company_id", mark = "equals", value = company_id.ToString() } },
                    quickFilter = new List<FilterNode>()
                };
                List<CompanyProductSubcategory> subcategory = new List<CompanyProductSubcategory>();
                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    subcategory = sqlE.Select<CompanyProductSubcategory>(pe.GetExtender<CompanyProductSubcategory>());
                }
                return subcategory;

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetProductSubcategories", company_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Runs the same company_id query as GetProductBrands and returns the same shape of result.
        /// </summary>
        public List<CompanyProductBrand> GetBrands(int company_id)
        {

            try
            {

                PagingExtender pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "company_id", mark = "equals", value = company_id.ToString() } },
                    quickFilter = new List<FilterNode>()
                };
                List<CompanyProductBrand> status = new List<CompanyProductBrand>();
                using (var sqlE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    status = sqlE.Select<CompanyProductBrand>(pe.GetExtender<CompanyProductBrand>());
                }
                return status;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScopeType", company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Reads through the Entity Framework context rather than SQLExecute, so the returned
        /// company_product is tracked by db. Null is returned when no product has that id.
        /// </summary>
        public SELMELIN.Data.EntityModels.company_product getProductByID(int productID)
        {
            try
            {
                return db.company_product.Where(o => o.product_id == productID).FirstOrDefault();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:getProductByID", productID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Resolves the caller's company from the username, then dispatches on warehouse: 0
        /// searches the shared global catalog, 1 searches the company's own products, and any other
        /// value returns null. type is passed along unchanged.
        /// </summary>
        public List<GenericProduct> SearchProducts(int warehouse, int type, string query, string username)
        {
            int company_id = 0;
            try
            {
                company_id = personMng.GetCompanyIdByUsername(username);
                switch (warehouse)
                {
                    case 0:
                        return SearchGlobalProducts(type, query, company_id);
                    case 1:
                        return SearchWarehouseProducts(type, query, company_id);
                    default:
                        return null;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:SearchProducts", company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Runs the same search as SearchProducts, then pages the full result in memory. pageIndex
        /// is treated as 1-based: with 23 results and pageSize 10, totalPages is 2 plus 1 for the
        /// remainder of 3, giving 3, and pageIndex 2 skips 10 and takes items 11 to 20. The result
        /// is an anonymous object {totalPages, ProductList}; a null search leaves 0 and null.
        /// </summary>
        public object SearchProductsPaged(int warehouse, int type, string query, string username, PagingQuery Paging)
        {
            int company_id = 0;
            try
            {
                company_id = personMng.GetCompanyIdByUsername(username);
                List<GenericProduct> initial_result = null;
                switch (warehouse)
                {
                    case 0:
                        initial_result = SearchGlobalProducts(type, query, company_id);

                        break;
                    case 1:
                        initial_result = SearchWarehouseProducts(type, query, company_id);

                        break;
                    default:
                        return null;
                }
                int totalPages = 0;
                List<GenericProduct> final_result = null;
                if (initial_result != null)
                {
                    // Integer division counts full pages, and the DivRem remainder below adds one
                    // page for a partial last page. A pageSize of 0 throws DivideByZeroException
                    // here, and the method returns null.
                    totalPages = initial_result.Count() / Convert.ToInt32(Paging.pageSize);
                    int remain = 0;
                    Math.DivRem(initial_result.Count(), Convert.ToInt32(Paging.pageSize), out remain);
                    if (remain > 0)
                    {
                        totalPages++;
                    }

                    // A pageIndex of 0 gives a negative skip count, which Skip treats as zero, so
                    // the first page comes back.
                    final_result = initial_result.Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)).Take(Convert.ToInt32(Paging.pageSize)).ToList();
                }
                return new { totalPages = totalPages, ProductList = final_result };

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:SearchProducts", company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Matches the trimmed query case-insensitively as a substring of code, description or name
        /// within the company. Each product is joined to its category to get the category
        /// description. Because the join is inner and the category must belong to the same company,
        /// products with no such category are left out. Results are ordered by product_id.
        /// </summary>
        public List<GenericProduct> SearchWarehouseProducts(int type, string query, int company_id)
        {
            try
            {
                var tempRes = from o in db.company_product
                              join g in db.company_product_category
                              on o.category_id equals g.category_id
                              where o.company_id == company_id && (o.code.ToLower().Contains(query.Trim().ToLower()) ||
                                       o.description.ToLower().Contains(query.Trim().ToLower()) ||
                                       o.name.ToLower().Contains(query.Trim().ToLower()))
                              where g.company_id == company_id
                              orderby o.product_id
                              select new
                              {
                                  category_id = o.category_id,
                                  name = o.name,
                                  product_id = o.product_id,
                                  uom_id = o.uom_id,
                                  avg_price = o.avg_price,
                                  code = o.code,
                                  currency_id = o.currency_id,
                                  description = o.description,
                                  global_group_id = o.global_group_id,
                                  cat_descr = g.description

                              };

                var result = new List<GenericProduct>();
                // The anonymous rows are read through dynamic and copied into GenericProduct.
                // product_id becomes a string, product_description is filled from name, and
                // Global_type_description stays empty.
                foreach (dynamic element in tempRes)
                {
                    GenericProduct newp = new GenericProduct();
                    newp.avg_price = element.avg_price;
                    newp.Category_Description = element.cat_descr;
                    newp.Category_id = element.category_id;
                    newp.currency_id = element.currency_id;
                    newp.Global_type = element.global_group_id;
                    newp.Global_type_description = "";
                    newp.product_code = element.code;
                    newp.product_description = element.name;
                    newp.product_name = element.name;
                    newp.product_id = element.product_id.ToString();
                    newp.uom_id = element.uom_id;
                    result.Add(newp);
                }

                return result.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:SearchWarehouseProducts", company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Searches the shared sys_global_products table by code or name, case-insensitively, with
        /// no company filter; company_id only appears in the error log. Only product_code,
        /// product_description (from name) and product_id are filled; every other field is zero or
        /// empty.
        /// </summary>
        public List<GenericProduct> SearchGlobalProducts(int type, string query, int company_id)
        {
            try
            {

                var tempRes = from o in db.sys_global_products
                              where o.code.ToLower().Contains(query.Trim().ToLower()) || o.name.ToLower().Contains(query.Trim().ToLower())
                              orderby o.product_id
                              select o;

                List<GenericProduct> result = new List<GenericProduct>();
                foreach (sys_global_products element in tempRes)
                {
                    GenericProduct newp = new GenericProduct();
                    newp.avg_price = 0;
                    newp.Category_Description = "";
                    newp.Category_id = 0;
                    newp.currency_id = 0;
                    newp.Global_type = 0;
                    newp.Global_type_description = "";
                    newp.product_code = element.code;
                    newp.product_description = element.name;
                    newp.product_name = "";
                    newp.product_id = element.product_id.ToString();
                    newp.uom_id = 0;
                    result.Add(newp);
                }

                return result.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:SearchGlobalProducts", company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Loads every product of the company through the tracked context, ordered by product_id so
        /// repeated calls list them in the same order.
        /// </summary>
        public List<SELMELIN.Data.EntityModels.company_product> getCompanyProducts(int companyID)
        {
            try
            {
                return db.company_product.Where(o => o.company_id == companyID).OrderBy(o => o.product_id).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:getCompanyProducts", companyID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Pairs each unit of measure with its name in the requested language, matched
        /// case-insensitively, as {value, label} objects. Units with no translation in that
        /// language are dropped by the inner join. ToList runs the query inside the try, so
        /// database errors are caught here.
        /// </summary>
        public IEnumerable<object> getUnitsOfMeasureList(string languageCode)
        {
            try
            {
                return (from o in db.sys_uom
                        join t in db.sys_uom_translation
                            on o.uom_id equals t.uom_id
                        where t.language.ToLower() == languageCode.ToLower()
                        select new
                        {
                            value = o.uom_id,
                            label = t.uom_name
                        }).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:getUnitsOfMeasureList", languageCode);
                return null;
            }
        }

        /// <summary>
        /// Same shape as getUnitsOfMeasureList for currencies: {value, label} pairs in the
        /// requested language, with untranslated currencies omitted by the join.
        /// </summary>
        public IEnumerable<object> getCurrencyList(string languageCode)
        {
            try
            {
                return (from o in db.sys_currency
                        join t in db.sys_currency_translation
                            on o.currency_id equals t.currency_id
                        where t.language.ToLower() == languageCode.ToLower()
                        select new
                        {
                            value = o.currency_id,
                            label = t.currency_name
                        }).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:getCurrencyList", languageCode);
                return null;
            }
        }

        /// <summary>
        /// Returns the query itself, not a list. It executes when the caller enumerates it, so
        /// database errors then reach the caller instead of this catch, and db must still be usable
        /// at that time.
        /// </summary>
        public IEnumerable<object> getGlobalProductCatalogCodeTypes()
        {
            try
            {
                return (from o in db.sys_global_product_types
                        select new
                        {
                            type_id = o.type_id,
                            type_code = o.type_code
                        });
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:getGlobalProductCatalogCodeTypes", "");
                return null;
            }
        }

        /// <summary>
        /// global_code_type 0 returns the whole global catalog; any other value returns only
        /// entries whose global_group_id equals it. Both branches are materialized inside the try.
        /// </summary>
        public IEnumerable<object> getGlobalProductCatalogCodes(int global_code_type = 0)
        {
            try
            {
                List<sys_global_products> result = null;
                if (global_code_type == 0)
                {
                    result = (from ct in db.sys_global_products
                              select ct).ToList();
                }
                else
                {
                    result = (from ct in db.sys_global_products
                              where ct.global_group_id == global_code_type
                              select ct).ToList();
                }
                return result;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:getGlobalProductCatalogCodeTypes", "");
                return null;
            }
        }

        #region Products Import Part

        /// <summary>
        /// Starts an import by recording which company and person imported which uploaded
        /// attachment, with completed set to false. The record is saved at once, so the attempt
        /// exists for the later validate and import calls that look it up by attempt_id and
        /// company.
        /// </summary>
        public product_import_attempt initiateExcelProductImportAttempt(product_import_attachment impAtt, LoginInfo loginUser)
        {
            try
            {
                product_import_attempt attempt = new product_import_attempt();

                attempt.company_id = loginUser.company;
                attempt.person_id = loginUser.person_id;
                attempt.source_file_id = impAtt.attachment_id;
                attempt.create_date = DateTime.Now;
                attempt.create_time = DateTime.Now.TimeOfDay;
                attempt.completed = false;

                db.product_import_attempt.Add(attempt);
                db.SaveChanges();

                return attempt;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:initiateExcelProductImportAttempt", "");
                return null;
            }
        }

        /// <summary>
        /// Looks up an attempt of the caller's company either by its source file's urlcode, when
        /// attempt_id is 0, or by attempt_id. It returns the ids, completion flag, the source
        /// file's urlcode and, when one is linked, the error log's urlcode. The count fields are
        /// set to 0 when an attempt is found. With no match, a default ProductExcelImportAttempt is
        /// returned instead of null.
        /// </summary>
        public ProductExcelImportAttempt getProductImportAttemptInfo(ProductExcelImportAttempt attemptInfo, LoginInfo loginUser)
        {
            try
            {
                ProductExcelImportAttempt result = new ProductExcelImportAttempt();
                if (attemptInfo.attempt_id == 0)
                {
                    // The error log is fetched with a correlated subquery rather than a join, so
                    // an attempt whose error_log_id matches no attachment is still found; its
                    // error sequence is simply empty.
                    var data = (from a in db.product_import_attempt
                                join fsource in db.product_import_attachment
                                    on a.source_file_id equals fsource.attachment_id
                                where a.company_id == loginUser.company
                                where fsource.urlcode == attemptInfo.source_file_urlcode
                                select new { attempt = a, source = fsource, error = (from ferror in db.product_import_attachment where ferror.attachment_id == a.error_log_id select ferror).AsEnumerable() }).FirstOrDefault();
                    // When nothing matched, result keeps its default values, and the caller sees
                    // attempt_id 0.
                    if (data != null)
                    {
                        result.attempt_id = data.attempt.attempt_id;
                        result.person_id = data.attempt.person_id;
                        result.company_id = data.attempt.company_id;
                        result.completed = data.attempt.completed;
                        result.source_file_urlcode = data.source.urlcode;
                        if (data.error.FirstOrDefault() != null)
                        {
                            result.error_log_urlcode = data.error.FirstOrDefault().urlcode;
                        }
                        result.duplicates_count = 0;
                        result.existing_count = 0;
                        result.imported_count = 0;
                        result.missing_fields_count = 0;
                    }

                }
                else
                {
                    var data = (from a in db.product_import_attempt
                                join fsource in db.product_import_attachment
                                    on a.source_file_id equals fsource.attachment_id
                                where a.company_id == loginUser.company
                                where a.attempt_id == attemptInfo.attempt_id
                                select new { attempt = a, source = fsource, error = (from ferror in db.product_import_attachment where ferror.attachment_id == a.error_log_id select ferror).AsEnumerable() }).FirstOrDefault();
                    if (data != null)
                    {
                        result.attempt_id = data.attempt.attempt_id;
                        result.person_id = data.attempt.person_id;
                        result.company_id = data.attempt.company_id;
                        result.completed = data.attempt.completed;
                        result.source_file_urlcode = data.source.urlcode;
                        if (data.error.FirstOrDefault() != null)
                        {
                            result.error_log_urlcode = data.error.FirstOrDefault().urlcode;
                        }
                        result.duplicates_count = 0;
                        result.existing_count = 0;
                        result.imported_count = 0;
                        result.missing_fields_count = 0;
                    }
                }


                return result;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:getProductImportAttemptInfo", "");
                return null;
            }
        }

        /// <summary>
        /// Dry run of the import. It reads the first sheet of the attempt's source workbook and
        /// classifies each data row without changing the catalog. Rejected rows are written to an
        /// error-log workbook attached to the attempt, and the counts are returned. A row passes
        /// when it has a code, a name and a readable price, its code has not appeared earlier in
        /// the file, and its code is not already in the company's catalog unless
        /// conflictResolveMethod is "replace".
        /// </summary>
        public ProductExcelImportAttempt validateExcelImportSource(int importAttemptID, ProductExcelImportSettings importSett, LoginInfo loginUser)
        {
            try
            {
                product_import_attempt attempt = new product_import_attempt();
                int rowCount = 0;

                // The attempt must belong to the caller's company; otherwise FirstOrDefault yields
                // null, the next line throws, and the method returns null after logging.
                attempt = (from a in db.product_import_attempt where a.attempt_id == importAttemptID && a.company_id == loginUser.company select a).FirstOrDefault();
                product_import_file fileImport = (from f in db.product_import_file where f.file_id == attempt.source_file_id select f).FirstOrDefault();
                C1XLBook book = new C1XLBook();
                Stream fileStream = new MemoryStream(fileImport.filedata);
                // Only the exact text xlsx selects the OpenXml reader; any other extension, such
                // as xls, uses C1XLBook's default format. addProductImportFile stores extensions
                // without the dot, which is why the comparison has none.
                if (fileImport.extension == "xlsx")
                {
                    book.Load(fileStream, C1.C1Excel.FileFormat.OpenXml);
                }
                else
                {
                    book.Load(fileStream);
                }
                XLSheet xlSheet = book.Sheets[0];
                // Settings indexes are 1-based, while C1 rows and columns are 0-based. With 11
                // sheet rows and firstRowIndex 2 (a header on row 1), rowCount is 11 - 2 + 1 = 10
                // data rows, and the loop reads 0-based rows 1 to 10.
                rowCount = xlSheet.Rows.Count - importSett.firstRowIndex + 1;
                List<string> alreadyImported = new List<string>();

                List<string> alreadyInCatalog = new List<string>();
                // Codes already in the company's catalog. They are compared below with exact,
                // case-sensitive string equality, so "ab1" and "AB1" count as different codes.
                alreadyInCatalog = (from p in db.company_product where p.company_id == loginUser.company select p.code).ToList();

                int missingFieldsRows = 0;
                int alreadyInCatalogRows = 0;
                int duplicateRows = 0;
                int potentialImported = 0;
                List<int> missingFields = new List<int>();
                List<int> duplicates = new List<int>();
                List<int> existing = new List<int>();

                int detectedRowNum = 0;
                // With auto-detection off, the user-supplied rowsTargetNumber decides how many
                // rows from firstRowIndex are checked. With it on, every row from firstRowIndex to
                // the end of the sheet is checked.
                if (!importSett.autoDetectRowNumber)
                {
                    detectedRowNum = importSett.rowsTargetNumber;
                }
                else
                {
                    detectedRowNum = rowCount;
                }

                // rcount is the 0-based position among data rows. The sheet row read is rcount +
                // firstRowIndex - 1, and that same value is what gets recorded in the row lists.
                for (int rcount = 0; rcount < detectedRowNum; rcount++)
                {
                    bool passed = true;


                    // Column positions are also turned from the 1-based settings into 0-based
                    // indexes: codeIndex 1 reads column 0.
                    string itemStr = getCellString(xlSheet, rcount + importSett.firstRowIndex - 1, importSett.codeIndex - 1);

                    // An empty code is the first possible failure. It skips the duplicate and
                    // catalog checks, and because passed becomes false, the name and price checks
                    // below do not add the row again. Each row is therefore listed under missing
                    // fields at most once.
                    if (itemStr == "")
                    {
                        missingFields.Add(rcount + importSett.firstRowIndex - 1);
                        missingFieldsRows++;
                        passed = false;
                    }
                    else
                    {
                        // Every non-empty code is remembered after its checks, so the first
                        // occurrence passes and later ones are duplicates. For example, codes A,
                        // B, A give one duplicate: the third row.
                        if (alreadyImported.Where(i => i == itemStr).Count() > 0)
                        {
                            duplicates.Add(rcount + importSett.firstRowIndex - 1);
                            duplicateRows++;
                            passed = false;
                        }
                        // A row can be both a duplicate and already in the catalog, and then it is
                        // counted in both. Catalog matches are always listed and counted, even
                        // when "replace" lets them pass.
                        if (alreadyInCatalog.Where(i => i == itemStr).Count() > 0)
                        {
                            existing.Add(rcount + importSett.firstRowIndex - 1);
                            alreadyInCatalogRows++;
                            if (importSett.conflictResolveMethod.ToLower() != "replace")
                            {
                                passed = false;
                            }
                        }

                        // The code is remembered even when it is already in the catalog, so a
                        // catalog code repeated in the file is also reported as a duplicate.
                        alreadyImported.Add(itemStr);

                    }

                    itemStr = getCellString(xlSheet, rcount + importSett.firstRowIndex - 1, importSett.nameIndex - 1);

                    // Name and price are checked only for rows that are still passing, which keeps
                    // a row from being counted twice as missing fields.
                    if (itemStr == "" && passed)
                    {
                        missingFields.Add(rcount + importSett.firstRowIndex - 1);
                        missingFieldsRows++;
                        passed = false;
                    }

                    decimal priceVal = 0;

                    // getCellDecimal accepts a numeric cell or text that parses as a decimal. In
                    // this dry run only its success matters; priceVal itself is not used.
                    if (!getCellDecimal(xlSheet, rcount + importSett.firstRowIndex - 1, importSett.priceIndex - 1, ref priceVal) && passed)
                    {
                        missingFields.Add(rcount + importSett.firstRowIndex - 1);
                        missingFieldsRows++;
                        passed = false;
                    }


                    // With the same settings and unchanged data, potentialImported equals the
                    // number of rows excelImportSource will insert or replace.
                    if (passed)
                    {
                        potentialImported++;
                    }


                }

                // The log workbook gets three sheets: rows with missing fields, rows whose code
                // already exists, and in-file duplicates. Each sheet holds the source rows at the
                // recorded indexes.
                System.IO.MemoryStream memstr = GenerateImportValidationLog(missingFields, existing, duplicates, xlSheet, importSett, importAttemptID);

                DateTime curTime = DateTime.Now;
                // The name joins the current year, month, day, hour, minute and second with no
                // separators or zero padding, then adds .xls, which also becomes the stored
                // extension.
                string filename = "Invalid_Rows_" + (curTime.Year.ToString() + curTime.Month.ToString() + curTime.Day.ToString() + curTime.Hour.ToString() + curTime.Minute.ToString() + curTime.Second.ToString()) + ".xls";

                // The log is stored as a new import file and a matching attachment, and the
                // attachment's id is linked to the attempt so getProductImportAttemptInfo can
                // return its urlcode. If the log or either helper fails, this or the next step
                // throws, and the method returns null.
                product_import_file errorLogFile = addProductImportFile(memstr, filename, loginUser);

                product_import_attachment errorLogFileAtt = addProductImportAttachment(errorLogFile, loginUser);
                attempt.error_log_id = errorLogFileAtt.attachment_id;

                // Writes error_log_id on the tracked attempt, together with the file and
                // attachment rows already saved by the helpers.
                db.SaveChanges();

                // detectedRowNumber reports the row count derived from the sheet, even when a
                // fixed rowsTargetNumber was used for the checks, so the caller can compare the
                // two.
                ProductExcelImportAttempt res = new ProductExcelImportAttempt()
                {
                    attempt_id = importAttemptID,
                    missing_fields_count = missingFieldsRows,
                    duplicates_count = duplicateRows,
                    existing_count = alreadyInCatalogRows,
                    imported_count = potentialImported,
                    completed = false,
                    error_log_urlcode = errorLogFileAtt.urlcode,
                    detectedRowNumber = rowCount
                };
                return res;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:validateExcelImportSource", "");
                return null;
            }
        }
        /// <summary>
        /// Performs the import. It repeats the validation pass to pick rows, then inserts a new
        /// company_product for each passing row whose code is new. For each passing row whose code
        /// is already in the catalog, which is only possible with "replace", it overwrites name,
        /// price, category and unit of measure. Finally it marks the attempt completed. No error
        /// log is written here, and the returned counts match those of the validation pass.
        /// </summary>
        public ProductExcelImportAttempt excelImportSource(int importAttemptID, ProductExcelImportSettings importSett, LoginInfo loginUser)
        {
            try
            {
                product_import_attempt attempt = new product_import_attempt();
                int rowCount = 0;

                attempt = (from a in db.product_import_attempt where a.attempt_id == importAttemptID && a.company_id == loginUser.company select a).FirstOrDefault();
                product_import_file fileImport = (from f in db.product_import_file where f.file_id == attempt.source_file_id select f).FirstOrDefault();
                C1XLBook book = new C1XLBook();
                Stream fileStream = new MemoryStream(fileImport.filedata);
                if (fileImport.extension == "xlsx")
                {
                    book.Load(fileStream, C1.C1Excel.FileFormat.OpenXml);
                }
                else
                {
                    book.Load(fileStream);
                }
                XLSheet xlSheet = book.Sheets[0];
                rowCount = xlSheet.Rows.Count - importSett.firstRowIndex + 1;
                List<string> alreadyImported = new List<string>();

                List<string> alreadyInCatalog = new List<string>();
                alreadyInCatalog = (from p in db.company_product where p.company_id == loginUser.company select p.code).ToList();
                


                int missingFieldsRows = 0;
                int alreadyInCatalogRows = 0;
                int duplicateRows = 0;
                int potentialImported = 0;
                List<int> missingFields = new List<int>();
                List<int> duplicates = new List<int>();
                List<int> existing = new List<int>();

                List<int> finalApprovedRows = new List<int>();
                List<int> finalApprovedReplaceRows = new List<int>();


                int detectedRowNum = 0;
                if (!importSett.autoDetectRowNumber)
                {
                    detectedRowNum = importSett.rowsTargetNumber;
                }
                else
                {
                    detectedRowNum = rowCount;
                }
                // Same per-row checks as validateExcelImportSource, so for unchanged settings and
                // data the same rows pass.
                for (int rcount = 0; rcount < detectedRowNum; rcount++)
                {

                    bool passed = true;
                    // savePair flags a row whose code is already in the catalog, so a passing row
                    // goes to the replace list instead of the insert list.
                    bool savePair = false;


                    string itemStr = getCellString(xlSheet, rcount + importSett.firstRowIndex - 1, importSett.codeIndex - 1);

                    if (itemStr == "")
                    {
                        missingFieldsRows++;
                        passed = false;
                    }
                    else
                    {
                        if (alreadyImported.Where(i => i == itemStr).Count() > 0)
                        {
                            duplicates.Add(rcount + importSett.firstRowIndex - 1);
                            duplicateRows++;
                            passed = false;
                        }
                        if (alreadyInCatalog.Where(i => i == itemStr).Count() > 0)
                        {
                            existing.Add(rcount + importSett.firstRowIndex - 1);
                            alreadyInCatalogRows++;
                            if (importSett.conflictResolveMethod.ToLower() != "replace")
                            {
                                passed = false;
                            }
                            // savePair is set for every catalog match, but it only matters when
                            // the row still passes, which requires "replace" as the conflict
                            // method.
                            savePair = true;
                        }

                        alreadyImported.Add(itemStr);

                    }

                    itemStr = getCellString(xlSheet, rcount + importSett.firstRowIndex - 1, importSett.nameIndex - 1);

                    if (itemStr == "" && passed)
                    {
                        missingFields.Add(rcount + importSett.firstRowIndex - 1);
                        missingFieldsRows++;
                        passed = false;
                    }

                    decimal priceVal = 0;

                    if (!getCellDecimal(xlSheet, rcount + importSett.firstRowIndex - 1, importSett.priceIndex - 1, ref priceVal) && passed)
                    {
                        missingFields.Add(rcount + importSett.firstRowIndex - 1);
                        missingFieldsRows++;
                        passed = false;
                    }


                    if (passed)
                    {
                        potentialImported++;
                        // New codes go to finalApprovedRows for insertion and existing ones to
                        // finalApprovedReplaceRows for update. Both lists hold 0-based sheet row
                        // indexes, ready for getCellString.
                        if (!savePair)
                        {
                            finalApprovedRows.Add(rcount + importSett.firstRowIndex - 1);
                        }
                        else
                        {
                            finalApprovedReplaceRows.Add(rcount + importSett.firstRowIndex - 1);
                        }
                    }
                }

                // These are the candidates for matching spreadsheet text: only active categories
                // of the company, and units of measure with active equal to 1.
                List<company_product_category> existingCategories = (from c in db.company_product_category where c.company_id == loginUser.company && c.active == true select c).ToList();
                List<sys_uom> existingUOM = (from u in db.sys_uom where u.active == 1 select u).ToList();

                // Each approved new row becomes a company_product built from its cells. The price
                // was already proven readable in the pass above, so priceCand gets the cell's
                // value.
                for (int i = 0; i < finalApprovedRows.Count; i++)
                {
                    int curRow = finalApprovedRows[i];
                    string codeCand = "";
                    string nameCand = "";
                    decimal priceCand = 0;
                    string categoryCand = "";
                    string uomCand = "";

                    codeCand = getCellString(xlSheet, curRow, importSett.codeIndex - 1);
                    nameCand = getCellString(xlSheet, curRow, importSett.nameIndex - 1);
                    getCellDecimal(xlSheet, curRow, importSett.priceIndex - 1, ref priceCand);
                    categoryCand = getCellString(xlSheet, curRow, importSett.categoryIndex - 1);
                    uomCand = getCellString(xlSheet, curRow, importSett.uomIndex - 1);


                    company_product newProduct = new company_product();

                    newProduct.company_id = loginUser.company;
                    newProduct.code = codeCand;
                    newProduct.name = nameCand;
                    newProduct.avg_price = priceCand;

                    // With categoryMatchMethod "match", the category is looked up by exact,
                    // case-sensitive code, and category_id falls back to 0 when the cell is empty
                    // or unmatched. Any other method assigns selectedCategory to every row.
                    if (importSett.categoryMatchMethod == "match")
                    {
                        newProduct.category_id = 0;
                        if (categoryCand != "" && existingCategories.Where(c => c.code == categoryCand).Count() > 0)
                        {
                            newProduct.category_id = existingCategories.Where(c => c.code == categoryCand).Select(c => c.category_id).FirstOrDefault();
                        }
                    }
                    else
                    {
                        newProduct.category_id = importSett.selectedCategory;
                    }



                    // Units of measure are matched on uom_code ignoring case, so "KG" matches a
                    // stored "kg"; no match leaves uom_id 0. Any method other than "match" uses
                    // selectedUOM for all rows.
                    if (importSett.uomMatchMethod == "match")
                    {
                        newProduct.uom_id = 0;
                        if (uomCand != "" && existingUOM.Where(c => c.uom_code.ToLower() == uomCand.ToLower()).Count() > 0)
                        {
                            newProduct.uom_id = existingUOM.Where(c => c.uom_code.ToLower() == uomCand.ToLower()).Select(c => c.uom_id).FirstOrDefault();
                        }
                    }
                    else
                    {
                        newProduct.uom_id = importSett.selectedUOM;
                    }

                    // This entity stores audit dates as DateTime.Now.ToString() text and users as
                    // the username, unlike the SQLExecute helpers above, which store person_id.
                    newProduct.create_date = DateTime.Now.ToString();
                    newProduct.create_user = loginUser.username;
                    newProduct.last_update = DateTime.Now.ToString();
                    newProduct.last_user = loginUser.username;
                    newProduct.description = "";
                    newProduct.global_code = "";

                    // Inserts are only queued on the context here; the SaveChanges after the loop
                    // writes them all in one call.
                    db.company_product.Add(newProduct);

                }

                // New products are committed before the replacements below. If a replacement step
                // fails afterwards, the inserts remain and the attempt is not marked completed.
                db.SaveChanges();

                // Replacement rows are handled after the inserts are saved, and each product is
                // looked up by company and code.
                for (int i = 0; i < finalApprovedReplaceRows.Count; i++)
                {
                    int curRow = finalApprovedReplaceRows[i];
                    string codeCand = "";
                    string nameCand = "";
                    decimal priceCand = 0;
                    string categoryCand = "";
                    string uomCand = "";

                    codeCand = getCellString(xlSheet, curRow, importSett.codeIndex - 1);
                    nameCand = getCellString(xlSheet, curRow, importSett.nameIndex - 1);
                    getCellDecimal(xlSheet, curRow, importSett.priceIndex - 1, ref priceCand);
                    categoryCand = getCellString(xlSheet, curRow, importSett.categoryIndex - 1);
                    uomCand = getCellString(xlSheet, curRow, importSett.uomIndex - 1);


                    // The code came from alreadyInCatalog, so a matching product of this company
                    // is expected. The changed fields are tracked by db and written by the next
                    // SaveChanges; description, code and audit fields are left as they were.
                    company_product existingProd = (from p in db.company_product where p.company_id == loginUser.company && p.code == codeCand select p).FirstOrDefault();
                    existingProd.name = nameCand;
                    existingProd.avg_price = priceCand;


                    if (importSett.categoryMatchMethod == "match")
                    {
                        existingProd.category_id = 0;
                        if (categoryCand != "" && existingCategories.Where(c => c.code == categoryCand).Count() > 0)
                        {
                            existingProd.category_id = existingCategories.Where(c => c.code == categoryCand).Select(c => c.category_id).FirstOrDefault();
                        }
                    }
                    else
                    {
                        existingProd.category_id = importSett.selectedCategory;
                    }

                    if (importSett.uomMatchMethod == "match")
                    {
                        existingProd.uom_id = 0;
                        if (uomCand != "" && existingUOM.Where(c => c.uom_code.ToLower() == uomCand.ToLower()).Count() > 0)
                        {
                            existingProd.uom_id = existingUOM.Where(c => c.uom_code.ToLower() == uomCand.ToLower()).Select(c => c.uom_id).FirstOrDefault();
                        }
                    }
                    else
                    {
                        existingProd.uom_id = importSett.selectedUOM;
                    }
                    
                }
                db.SaveChanges();

                // completed is set only after both the inserts and the updates have been saved, so
                // a completed attempt means the whole import went through.
                attempt.completed = true;
                db.SaveChanges();


                ProductExcelImportAttempt res = new ProductExcelImportAttempt()
                {
                    attempt_id = importAttemptID,
                    missing_fields_count = missingFieldsRows,
                    duplicates_count = duplicateRows,
                    existing_count = alreadyInCatalogRows,
                    imported_count = potentialImported,
                    completed = true
                };
                return res;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:excelImportSource", "");
                return null;
            }
        }





        /// <summary>
        /// Builds the error-log workbook in memory from the row indexes collected during
        /// validation. Each listed 0-based row of the source sheet is cloned into the sheet for its
        /// reason, in list order, so the log shows the original cell contents. Returns null on any
        /// error, which makes the caller's next step throw.
        /// </summary>
        public System.IO.MemoryStream GenerateImportValidationLog(List<int> missingFields, List<int> existing, List<int> infileDuplicates, XLSheet xlSheet, ProductExcelImportSettings importSett, int attemptID)
        {
            try
            {
                System.IO.MemoryStream memstr = new System.IO.MemoryStream();
                C1.C1Excel.C1XLBook book = new C1.C1Excel.C1XLBook();

                // Two sheets are added here so that indexes 0, 1 and 2 exist for the three reasons
                // read on the next lines.
                book.Sheets.Add();
                book.Sheets.Add();

                C1.C1Excel.XLSheet fields = book.Sheets[0];
                C1.C1Excel.XLSheet exist = book.Sheets[1];
                C1.C1Excel.XLSheet duplicate = book.Sheets[2];

                fields.Name = "Codes Missing Fields";
                exist.Name = "Codes Already Exist";
                duplicate.Name = "Duplicates";

                for (int i = 0; i < missingFields.Count; i++)
                {
                    // The lists hold 0-based sheet row indexes, so Rows[...] addresses exactly the
                    // row that failed a check.
                    C1.C1Excel.XLRow r = xlSheet.Rows[missingFields[i]].Clone();
                    fields.Rows.Add(r);
                }

                for (int i = 0; i < existing.Count; i++)
                {
                    C1.C1Excel.XLRow r = xlSheet.Rows[existing[i]].Clone();
                    exist.Rows.Add(r);
                }


                for (int i = 0; i < infileDuplicates.Count; i++)
                {
                    C1.C1Excel.XLRow r = xlSheet.Rows[infileDuplicates[i]].Clone();
                    duplicate.Rows.Add(r);
                }

                book.Save(memstr);

                return memstr;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:GenerateImportValidationLog", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the cell text, or "" when the cell cannot be read as a string. A missing cell
        /// makes reading .Value throw, and a non-text value such as a number makes the string cast
        /// throw; both are caught. A product code typed as a number therefore reads as empty.
        /// </summary>
        public string getCellString(XLSheet xlSheet, int rowIdx, int columnIdx)
        {
            try
            {
                Object obj = xlSheet.GetCell(rowIdx, columnIdx).Value;
                if ((string)obj != "")
                {
                    return ((string)obj);
                }
                else
                {
                    return "";
                }

            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Writes the cell value into val and returns true when it is a number or numeric text. It
        /// returns false and leaves val unchanged for a missing cell, an empty value or unparseable
        /// text. The direct cast succeeds only for a boxed double; otherwise, or when
        /// Convert.ToDecimal overflows on a huge double, the exception is swallowed and the text
        /// path is tried.
        /// </summary>
        public bool getCellDecimal(XLSheet xlSheet, int rowIdx, int columnIdx, ref decimal val)
        {
            if ((xlSheet.GetCell(rowIdx, columnIdx)) == null)
            {
                return false;
            }
            if ((xlSheet.GetCell(rowIdx, columnIdx).Value) == null)
            {
                return false;
            }
            double val_double = 0;
            try
            {
                val_double = (double)(xlSheet.GetCell(rowIdx, columnIdx).Value);
                val = Convert.ToDecimal(val_double);
                return true;
            }
            catch (Exception)
            {

            }
            decimal output;
            // decimal.TryParse uses the current culture, so "12.50" parses as 12.50 where the
            // decimal separator is a point. For a non-string value, the as cast yields null, which
            // TryParse rejects.
            if (decimal.TryParse(xlSheet.GetCell(rowIdx, columnIdx).Value as string, out output))
            {
                val = output;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Points the company's attachment, found by urlcode, at a new file version by copying the
        /// file's name, extension, urlcode and version. Afterwards the attachment is found under
        /// the new file's urlcode, not the old one. If no attachment matches, setting active
        /// throws, and the method logs and returns null.
        /// </summary>
        public product_import_attachment updateProductImportAttachment(product_import_file upFile, string urlcode, LoginInfo loginUser)
        {
            try
            {
                product_import_attachment prev = (from cca in db.product_import_attachment where cca.company_id == loginUser.company && cca.urlcode == urlcode select cca).FirstOrDefault();

                prev.active = true;
                prev.company_id = loginUser.company;
                prev.file_id = upFile.file_id;
                prev.last_user = loginUser.username;
                prev.filename = upFile.filename;
                prev.extension = upFile.extension;
                prev.urlcode = upFile.urlcode;
                prev.version = upFile.version;
                prev.last_update = DateTime.Now;
                prev.last_time = DateTime.Now.TimeOfDay;

                db.SaveChanges();

                return prev;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:updateCustomCertificationAttachment", "");
                return null;
            }
        }

        /// <summary>
        /// Creates an active attachment for the company that mirrors the stored file's name,
        /// extension, urlcode and version. It is saved at once so attachment_id can be linked, as
        /// validateExcelImportSource does with error_log_id.
        /// </summary>
        public product_import_attachment addProductImportAttachment(product_import_file upFile, LoginInfo loginUser)
        {
            try
            {
                product_import_attachment attachmentChange = new product_import_attachment();

                attachmentChange.active = true;
                attachmentChange.company_id = loginUser.company;
                attachmentChange.file_id = upFile.file_id;
                attachmentChange.create_user = loginUser.username;
                attachmentChange.last_user = loginUser.username;
                attachmentChange.filename = upFile.filename;
                attachmentChange.extension = upFile.extension;
                attachmentChange.urlcode = upFile.urlcode;
                attachmentChange.version = upFile.version;
                attachmentChange.create_date = DateTime.Now;
                attachmentChange.create_time = DateTime.Now.TimeOfDay;
                attachmentChange.last_update = DateTime.Now;
                attachmentChange.last_time = DateTime.Now.TimeOfDay;

                db.product_import_attachment.Add(attachmentChange);
                db.SaveChanges();

                return attachmentChange;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:addProductImportAttachment", "");
                return null;
            }
        }

        /// <summary>
        /// Only active attachments of the caller's company are returned; anything else gives null.
        /// </summary>
        public product_import_attachment getProductImportAttachment(String urlcode, LoginInfo loginUser)
        {
            try
            {
                return (from a in db.product_import_attachment where a.company_id == loginUser.company & a.urlcode == urlcode & a.active == true select a).FirstOrDefault();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:warehouseManager:getProductImportAttachment", urlcode);
                return null;
            }
        }

        /// <summary>
        /// Archives the current file row into product_import_file_history, then overwrites it with
        /// the new content, a new urlcode and version + 1. For example, a file at version 3 gets a
        /// history row with version 3 and becomes version 4. The creation time fields are reset to
        /// now. One SaveChanges writes both the history row and the update. No try here: an
        /// unmatched file_id and urlcode pair throws to the caller.
        /// </summary>
        public product_import_file updateProductImportFile(System.IO.MemoryStream memstr, string filename, int prevfileID, string prevUrlCode, LoginInfo loginUser)
        {
            product_import_file file = (from f in db.product_import_file where f.file_id == prevfileID && f.urlcode == prevUrlCode select f).FirstOrDefault();

            product_import_file_history fileHistory = new product_import_file_history();
            fileHistory.file_id = file.file_id;
            fileHistory.version = file.version;
            fileHistory.active = file.active;
            fileHistory.create_user = file.create_user;
            fileHistory.last_user = file.last_user;
            fileHistory.filename = file.filename;
            fileHistory.extension = file.extension;
            fileHistory.urlcode = file.urlcode;
            fileHistory.filedata = file.filedata;
            fileHistory.create_date = file.create_date;
            fileHistory.create_time = file.create_time;

            db.product_import_file_history.Add(fileHistory);

            file.last_user = loginUser.username;
            // GetFileName drops any directory part, and GetExtension gives the dotted form, which
            // is trimmed so "list.xlsx" stores "xlsx", the form the workbook loaders compare
            // against.
            file.filename = System.IO.Path.GetFileName(filename);
            file.extension = System.IO.Path.GetExtension(filename).TrimStart('.');
            file.urlcode = GenerateUrlFriendlyGuid();
            file.version = file.version + 1;
            file.filedata = memstr.ToArray();
            file.create_date = DateTime.Now;
            file.create_time = DateTime.Now.TimeOfDay;
            file.last_update = DateTime.Now;
            file.last_time = DateTime.Now.TimeOfDay;
            db.SaveChanges();

            return file;
        }

        /// <summary>
        /// Stores a whole uploaded or generated workbook in the database as version 1 with a fresh
        /// urlcode, which later calls use to find it. Exceptions are not caught here and reach the
        /// caller.
        /// </summary>
        public product_import_file addProductImportFile(System.IO.MemoryStream memstr, string filename, LoginInfo loginUser)
        {
            product_import_file requestFile = new product_import_file();

            requestFile.active = true;
            requestFile.create_user = loginUser.username;
            requestFile.last_user = loginUser.username;
            requestFile.filename = System.IO.Path.GetFileName(filename);
            requestFile.extension = System.IO.Path.GetExtension(filename).TrimStart('.');
            requestFile.urlcode = GenerateUrlFriendlyGuid();
            requestFile.version = 1;
            // ToArray copies the stream's whole contents whatever its current position, so the
            // stream does not need to be rewound after the workbook was saved into it.
            requestFile.filedata = memstr.ToArray();
            requestFile.create_date = DateTime.Now;
            requestFile.create_time = DateTime.Now.TimeOfDay;
            requestFile.last_update = DateTime.Now;
            requestFile.last_time = DateTime.Now.TimeOfDay;

            db.product_import_file.Add(requestFile);
            db.SaveChanges();

            return requestFile;
        }

        /// <summary>
        /// Both file_id and urlcode must match; otherwise null is returned.
        /// </summary>
        public product_import_file getProductImportFile(int file_id, string urlcode, LoginInfo loginUser)
        {
            return (from f in db.product_import_file where f.file_id == file_id & f.urlcode == urlcode select f).FirstOrDefault();
        }

        /// <summary>
        /// Finds a file by urlcode alone, with no company check; previewProductExcelImportRow uses
        /// it to load the workbook.
        /// </summary>
        public product_import_file getProductImportFile(string urlcode)
        {
            return (from f in db.product_import_file where f.urlcode == urlcode select f).FirstOrDefault();
        }





        /// <summary>
        /// Returns the bytes of the sample import workbook kept under Images\content in the
        /// application's base directory. A missing file throws to the caller.
        /// </summary>
        public byte[] getProductImportDemoExcelFile()
        {
            var fileStream = new FileStream
                        (
                        AppDomain.CurrentDomain.BaseDirectory.ToString() + @"Images\content\ProductExcelImport.xlsx", FileMode.Open, FileAccess.Read
                        );
            byte[] arrBytes = new byte[fileStream.Length];
            fileStream.Read(arrBytes, 0, (int)fileStream.Length);
            return arrBytes;
        }

        /// <summary>
        /// Loads the workbook stored under impSet.filecode and reads only the first data row
        /// (firstRowIndex, 1-based), so the column mapping can be checked before validating. A
        /// column index of 0 or less means the column is not mapped and gives an empty string. A
        /// mapped price that cannot be read as a number leaves avg_price at its default. A filecode
        /// with no stored file throws to the caller.
        /// </summary>
        public ProductPreview previewProductExcelImportRow(ProductExcelImportSettings impSet)
        {
            C1XLBook book = new C1XLBook();
            product_import_file fileImport = getProductImportFile(impSet.filecode);
            Stream fileStream = new MemoryStream(fileImport.filedata);
            if (fileImport.extension == "xlsx")
            {
                book.Load(fileStream, C1.C1Excel.FileFormat.OpenXml);
            }
            else
            {
                book.Load(fileStream);
            }
            XLSheet xlSheet = book.Sheets[0];

            ProductPreview temp = new ProductPreview();
            if (impSet.codeIndex > 0)
            {
                temp.code = getCellString(xlSheet, impSet.firstRowIndex - 1, impSet.codeIndex - 1);
            }
            else
            {
                temp.code = "";
            }
            if (impSet.nameIndex > 0)
            {
                temp.name = getCellString(xlSheet, impSet.firstRowIndex - 1, impSet.nameIndex - 1);
            }
            else
            {
                temp.name = "";
            }
            if (impSet.priceIndex > 0)
            {
                decimal interm_val = 0;
                if (getCellDecimal(xlSheet, impSet.firstRowIndex - 1, impSet.priceIndex - 1, ref interm_val))
                {
                    temp.avg_price = interm_val.ToString();
                }
            }
            else
            {
                temp.avg_price = "";
            }
            if (impSet.categoryIndex > 0)
            {
                temp.category = getCellString(xlSheet, impSet.firstRowIndex - 1, impSet.categoryIndex - 1);
            }
            else
            {
                temp.category = "";
            }
            if (impSet.uomIndex > 0)
            {
                temp.uom = getCellString(xlSheet, impSet.firstRowIndex - 1, impSet.uomIndex - 1);
            }
            else
            {
                temp.uom = "";
            }

            book.Dispose();
            fileStream.Dispose();
            return temp;
        }

        #endregion Products Import Part 
        #endregion

        // other
        private string GenerateUrlFriendlyGuid()
        {
            // A GUID is 16 bytes, which Base64 encodes as 24 characters ending in "==" padding.
            // Replacing / and + with _ and - leaves only characters that can go into a URL
            // unescaped, and keeping the first 22 characters drops the padding while still
            // covering all 128 bits. The result names files and attachments by urlcode.
            return Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Replace("/", "_").Replace("+", "-").Substring(0, 22);
        }
    }






}
