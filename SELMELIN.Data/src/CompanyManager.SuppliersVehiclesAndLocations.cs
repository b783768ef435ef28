/*
 * Create, update, delete and lookup operations for records owned by one company: tax categories,
 * internal suppliers, internal supplier categories, vehicles, locations and tags. Most kinds have
 * a single-item AddUpdate method that sends an id of 0 to the add method and any other id to the
 * update method, plus a plural version that runs it over a list. Add and update methods take the
 * owning company and audit user from the passed LoginInfo. The ById lookups and several deletes
 * instead read the company from CurrentProfile.LoginUser. Failures are logged and reported as
 * null, -1, 0 or false rather than thrown, and tags are read and written through a Binarytree.Data
 * SQLExecute context instead of db.
 */
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.Utilities;
using System;
using System.Linq;
using System.Collections.Generic;
using SELMELIN.POCOs.Profile;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;

namespace SELMELIN.Data
{
    public partial class CompanyManager
    {
        #region Company Tax Categories

        /// <summary>
        /// Saves each category in input order and returns the results in the same order. A failed
        /// item shows up as a null entry rather than stopping the loop. An empty input gives an
        /// empty list, and a null input throws inside the try, so the method returns null.
        /// </summary>
        public List<company_tax_category> AddUpdateTaxCategories(List<company_tax_category> Info, LoginInfo LoginUser)
        {
            try
            {    
                List<company_tax_category> company_tax_categories = new List<company_tax_category>();
                foreach (company_tax_category categoryInfo in Info)
                {
                    company_tax_category category = AddUpdateTaxCategory(categoryInfo, LoginUser);
                    // The per-item result is added even when it is null, so the output keeps one
                    // entry per input and callers can match results to inputs by index.
                    company_tax_categories.Add(category);                   
                }
                return company_tax_categories;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateTaxCategories", LoginUser.person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Finds the category by id within the caller's company and copies the editable fields onto
        /// it. When no row matches, FirstOrDefault gives null, the first assignment throws, and the
        /// catch returns null. Errors are logged under the updateInternalSupplier source name, so
        /// log searches for this method must use that string.
        /// </summary>
        public company_tax_category updateTaxCategory(company_tax_category taxCategory, LoginInfo LoginUser)
        {
            try
            {
                // Matching on company_id as well means an id that belongs to another company is
                // treated the same as a missing one.
                var categoryInfo = db.company_tax_category.Where(o => o.category_id == taxCategory.category_id && o.company_id == LoginUser.company).FirstOrDefault();

                categoryInfo.code = taxCategory.code;
                categoryInfo.description = taxCategory.description;
                categoryInfo.comments = taxCategory.comments;
                categoryInfo.active = taxCategory.active;
                categoryInfo.percentage = taxCategory.percentage;

                // last_update keeps the full DateTime.Now and last_time repeats its time of day.
                // The two come from separate Now reads, so they can differ by a few ticks.
                categoryInfo.last_user = LoginUser.person_id;
                categoryInfo.last_update = DateTime.Now;
                categoryInfo.last_time = DateTime.Now.TimeOfDay;

                db.SaveChanges();
                return categoryInfo;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:updateInternalSupplier", taxCategory.category_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Builds a new entity instead of adding the incoming one, so any id or audit values on the
        /// input are ignored. The company always comes from LoginUser.
        /// </summary>
        public company_tax_category addTaxCategory(company_tax_category taxCategory, LoginInfo LoginUser)
        {
            try
            {
                company_tax_category categoryInfo = new company_tax_category();

                // Null strings are stored as empty strings. For example, a null code becomes "",
                // while a non-null value is copied as is.
                categoryInfo.code = taxCategory.code != null ? taxCategory.code : "";
                categoryInfo.description = taxCategory.description != null ? taxCategory.description : "";
                // The chained assignment also writes the normalized comments back onto the
                // caller's taxCategory, so a null there becomes "" after the call.
                categoryInfo.comments = taxCategory.comments = taxCategory.comments != null ? taxCategory.comments : "";
                categoryInfo.active = taxCategory.active;
                categoryInfo.percentage = taxCategory.percentage;
                categoryInfo.company_id = LoginUser.company;

                categoryInfo.create_user = LoginUser.person_id;
                categoryInfo.create_date = DateTime.Now;
                categoryInfo.create_time = DateTime.Now.TimeOfDay;
                categoryInfo.last_user = LoginUser.person_id;
                categoryInfo.last_update = DateTime.Now;
                categoryInfo.last_time = DateTime.Now.TimeOfDay;
                // New categories start deletable; deleteTaxCategory refuses rows whose can_delete
                // is false.
                categoryInfo.can_delete = true;
                
                db.company_tax_category.Add(categoryInfo);
                db.SaveChanges();
                return categoryInfo;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:addTaxCategory", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// Return codes: 1 when the row was removed, 0 when no row of the caller's company has that
        /// id or when an error was caught, and -1 when the row exists but has can_delete false. For
        /// example, a category with can_delete false returns -1 and stays stored.
        /// </summary>
        public int deleteTaxCategory(company_tax_category taxCategory, LoginInfo LoginUser)
        {
            try
            {
                // Scoped to the passed user's company, so another company's category gives 0 just
                // like a missing one.
                var categoryInfo = db.company_tax_category.Where(o => o.company_id == LoginUser.company && o.category_id == taxCategory.category_id).FirstOrDefault();
                if (categoryInfo == null)
                {
                    return 0;
                }
                // This check runs before any removal, so a protected row is never staged for
                // deletion.
                if (!categoryInfo.can_delete)
                {
                    return -1;
                }
                if (categoryInfo != null)
                {
                    db.company_tax_category.Remove(categoryInfo);
                    db.SaveChanges();
                }
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:deleteCompanyInternalSupplier", taxCategory.category_id.ToString());
                return 0;
            }
        }

        #endregion

        #region Company Internal Supplier

        /// <summary>
        /// An id of 0 marks a new supplier, and any other value is an update. The input's company
        /// is not touched here, but both helpers set company_id from LoginUser. Since both helpers
        /// return null on failure, null here usually means the add or update failed.
        /// </summary>
        public company_internal_supplier AddUpdateInternalSupplier(company_internal_supplier supplierInfo, LoginInfo LoginUser)
        {
            try
            {
                if (supplierInfo.company_internal_supplier_id == 0)
                {
                    supplierInfo = addInternalSupplier(supplierInfo, LoginUser);
                }
                else
                {
                    supplierInfo = updateInternalSupplier(supplierInfo, LoginUser);
                }

                return supplierInfo;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateInternalSupplier", supplierInfo.company_internal_supplier_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Same pattern as the other plural methods: one result per input in order, with null for a
        /// failed item and null for the whole call if the loop itself throws.
        /// </summary>
        public List<company_internal_supplier> AddUpdateInternalSuppliers(List<company_internal_supplier> Info, LoginInfo LoginUser)
        {
            try
            {
                List<company_internal_supplier> internal_company_suppliers = new List<company_internal_supplier>();
                foreach (company_internal_supplier supplierInfo in Info)
                {
                    company_internal_supplier supplier = AddUpdateInternalSupplier(supplierInfo, LoginUser);
                    internal_company_suppliers.Add(supplier);
                }

                return internal_company_suppliers;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateInternalSuppliers", LoginUser.person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Loads the supplier by id and caller company, then overwrites its fields from the
        /// incoming entity. A missing or foreign id makes the first assignment throw, so the catch
        /// returns null.
        /// </summary>
        public company_internal_supplier updateInternalSupplier(company_internal_supplier productInfo, LoginInfo LoginUser)
        {
            try
            {
                var supplierInfo = db.company_internal_supplier.Where(o => o.company_internal_supplier_id == productInfo.company_internal_supplier_id && o.company_id == LoginUser.company).FirstOrDefault();

                supplierInfo.code = productInfo.code;
                supplierInfo.description = productInfo.description;
                supplierInfo.active = productInfo.active;
                supplierInfo.address = productInfo.address;
                supplierInfo.area = productInfo.area;
                supplierInfo.state = productInfo.state;
                supplierInfo.district = productInfo.district;
                supplierInfo.phone_number = productInfo.phone_number;
                supplierInfo.tax_office = productInfo.tax_office;
                supplierInfo.city_id = productInfo.city_id;
                supplierInfo.comments = productInfo.comments;
                // Both reassignments write back the values the row was matched on, so the row
                // keeps its key and stays with the caller's company.
                supplierInfo.company_id = LoginUser.company;
                supplierInfo.company_internal_supplier_category_id = productInfo.company_internal_supplier_category_id;
                supplierInfo.company_internal_supplier_id = productInfo.company_internal_supplier_id;
                supplierInfo.country_id = productInfo.country_id;
                supplierInfo.last_user = LoginUser.person_id;
                // Only the date is stored in last_update; the time of day is dropped and last_time
                // is not set here.
                supplierInfo.last_update = DateTime.Now.Date;
                supplierInfo.name = productInfo.name;
                supplierInfo.postcode = productInfo.postcode;
                supplierInfo.state_id = productInfo.state_id;
                supplierInfo.uid = productInfo.uid;

                db.SaveChanges();
                return supplierInfo;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:updateInternalSupplier", productInfo.company_internal_supplier_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Copies the incoming fields into a new entity. The key is copied too; through
        /// AddUpdateInternalSupplier it is 0, because only an id of 0 reaches this method.
        /// </summary>
        public company_internal_supplier addInternalSupplier(company_internal_supplier productInfo, LoginInfo LoginUser)
        {
            try
            {
                company_internal_supplier supplierInfo = new company_internal_supplier();

                supplierInfo.code = productInfo.code;
                supplierInfo.description = productInfo.description;
                supplierInfo.active = productInfo.active;
                supplierInfo.address = productInfo.address;
                supplierInfo.area = productInfo.area;
                supplierInfo.state = productInfo.state;
                supplierInfo.district = productInfo.district;
                supplierInfo.phone_number = productInfo.phone_number;
                supplierInfo.tax_office = productInfo.tax_office;
                supplierInfo.city_id = productInfo.city_id;
                supplierInfo.comments = productInfo.comments;
                supplierInfo.company_id = LoginUser.company;
                supplierInfo.company_internal_supplier_category_id = productInfo.company_internal_supplier_category_id;
                supplierInfo.company_internal_supplier_id = productInfo.company_internal_supplier_id;
                supplierInfo.country_id = productInfo.country_id;
                // Date and time of creation are stored in separate fields from two Now reads, the
                // date with its time part cut off.
                supplierInfo.create_date = DateTime.Now.Date;
                supplierInfo.create_time = DateTime.Now.TimeOfDay;
                supplierInfo.create_user = LoginUser.person_id;
                supplierInfo.last_user = LoginUser.person_id;
                supplierInfo.last_update = DateTime.Now.Date;
                supplierInfo.name = productInfo.name;
                supplierInfo.postcode = productInfo.postcode;
                supplierInfo.state_id = productInfo.state_id;
                supplierInfo.uid = productInfo.uid;

                db.company_internal_supplier.Add(supplierInfo);
                db.SaveChanges();
                return supplierInfo;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:addInternalSupplier", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// Returns true when the supplier is removed and also when it is not found, so true means
        /// it is not stored afterwards. The lookup is scoped to CurrentProfile.LoginUser.company,
        /// because this method takes no LoginInfo.
        /// </summary>
        public bool deleteCompanyInternalSupplier(company_internal_supplier supplierInfo)
        {
            try
            {
                var currentSupplier = getCompanyInternalSupplierByID(supplierInfo.company_internal_supplier_id);
                if (currentSupplier != null)
                {
                    db.company_internal_supplier.Remove(currentSupplier);
                    db.SaveChanges();
                }
                return true;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:deleteCompanyInternalSupplier", supplierInfo.company_internal_supplier_id.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns null both when no row of the current profile's company has this id and when the
        /// query throws.
        /// </summary>
        public company_internal_supplier getCompanyInternalSupplierByID(int internal_supplier_id)
        {
            try
            {
                return db.company_internal_supplier.Where(o => o.company_internal_supplier_id == internal_supplier_id && o.company_id == CurrentProfile.LoginUser.company).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:getCompanyInternalSupplierByID", internal_supplier_id.ToString());
                return null;
            }
        }

        #endregion

        #region Company Internal Supplier Category

        /// <summary>
        /// Forces the caller's company onto Info, then stores the id returned by add or update back
        /// on Info. For example, a new category saved as id 7 comes back with id 7, while a failed
        /// save leaves -1 in the id rather than returning null. A -1 id sent back in later would
        /// take the update branch, because it is not 0.
        /// </summary>
        public company_internal_supplier_category AddUpdateCompanyInternalSupplierCategory(company_internal_supplier_category Info, LoginInfo LoginUser)
        {
            try
            {
                Info.company_id = LoginUser.company;
                if (Info.company_internal_supplier_category_id == 0)
                {
                    Info.company_internal_supplier_category_id = addCompanyInternalSupplierCategory(Info, LoginUser);
                }
                else
                {
                    Info.company_internal_supplier_category_id = updateCompanyInternalSupplierCategory(Info, LoginUser);
                }

                return Info;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateCompanyInternalSupplierCategory", Info.company_internal_supplier_category_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Runs the single-item save for each category in order. A failed item appears as an entry
        /// carrying -1 as its id, because the single-item method returns Info.
        /// </summary>
        public List<company_internal_supplier_category> AddUpdateCompanyInternalSupplierCategories(List<company_internal_supplier_category> Info, LoginInfo LoginUser)
        {
            try
            {
                List<company_internal_supplier_category> internal_company_supplier_cats = new List<company_internal_supplier_category>();
                foreach (company_internal_supplier_category cat in Info)
                {
                    company_internal_supplier_category category = AddUpdateCompanyInternalSupplierCategory(cat, LoginUser);
                    internal_company_supplier_cats.Add(category);
                }

                return internal_company_supplier_cats;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateCompanyInternalSupplierCategories", LoginUser.person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the category id on success and -1 on any error. A missing or foreign id makes
        /// FirstOrDefault give null, the next assignment throws, and the result is -1.
        /// </summary>
        public int updateCompanyInternalSupplierCategory(company_internal_supplier_category Info, LoginInfo LoginUser)
        {
            try
            {
                var catInfo = db.company_internal_supplier_category.Where(o => o.company_internal_supplier_category_id == Info.company_internal_supplier_category_id && o.company_id == LoginUser.company).FirstOrDefault();

                catInfo.active = Info.active;
                catInfo.code = Info.code;
                catInfo.comments = Info.comments;
                catInfo.description = Info.description;
                catInfo.last_user = LoginUser.person_id;
                // last_update keeps only the date here, while the add method below stores the full
                // DateTime.Now in the same field.
                catInfo.last_update = DateTime.Now.Date;               

                db.SaveChanges();
                return Info.company_internal_supplier_category_id;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:updateCompanyInternalSupplierCategory", Info.company_internal_supplier_category_id.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Returns the id read from the new entity after SaveChanges, or -1 when the insert fails.
        /// </summary>
        public int addCompanyInternalSupplierCategory(company_internal_supplier_category Info, LoginInfo LoginUser)
        {
            try
            {
                company_internal_supplier_category catInfo = new company_internal_supplier_category();

                catInfo.active = Info.active;
                catInfo.code = Info.code;
                catInfo.comments = Info.comments;
                catInfo.description = Info.description;
                catInfo.company_id = LoginUser.company;
                catInfo.last_user = LoginUser.person_id;
                catInfo.last_update = DateTime.Now;
                catInfo.create_user = LoginUser.person_id;
                catInfo.create_date = DateTime.Now.Date;
                catInfo.create_time = DateTime.Now.TimeOfDay;


                db.company_internal_supplier_category.Add(catInfo);
                db.SaveChanges();
                return catInfo.company_internal_supplier_category_id;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:addCompanyInternalSupplierCategory", LoginUser.username);
                return -1;
            }
        }

        /// <summary>
        /// Scoped to CurrentProfile.LoginUser.company. A missing category still returns true; false
        /// only means an exception was caught.
        /// </summary>
        public bool deleteCompanyInternalSupplierCategory(company_internal_supplier_category Info)
        {
            try
            {
                var catInfo = db.company_internal_supplier_category.Where(o => o.company_internal_supplier_category_id == Info.company_internal_supplier_category_id && o.company_id == CurrentProfile.LoginUser.company).FirstOrDefault();
                if (catInfo != null)
                {
                    db.company_internal_supplier_category.Remove(catInfo);
                    db.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:deleteCompanyInternalSupplierCategory", Info.company_internal_supplier_category_id.ToString());
                return false;
            }
        }

        #endregion

        #region Company Vehicles

        /// <summary>
        /// An id of 0 adds the vehicle and any other id updates it. A null result means the chosen
        /// helper failed and logged the error.
        /// </summary>
        public company_vehicle AddUpdateCompanyVehicle(company_vehicle vehicle_info, LoginInfo LoginUser)
        {
            try
            {
                if (vehicle_info.vehicle_id == 0)
                {
                    vehicle_info = addCompanyVehicle(vehicle_info, LoginUser);
                }
                else
                {
                    vehicle_info = updateCompanyVehicle(vehicle_info, LoginUser);
                }

                return vehicle_info;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateCompanyVehicle", vehicle_info.vehicle_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// One result per input vehicle, in input order, with null for each item that failed.
        /// </summary>
        public List<company_vehicle> AddUpdateCompanyVehicles(List<company_vehicle> Info, LoginInfo LoginUser)
        {
            try
            {
                List<company_vehicle> company_vehicles = new List<company_vehicle>();
                foreach (company_vehicle vehicle in Info)
                {
                    company_vehicle v = AddUpdateCompanyVehicle(vehicle, LoginUser);
                    company_vehicles.Add(v);
                }

                return company_vehicles;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateCompanyVehicles", LoginUser.person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Looks up the vehicle by id and caller company and copies the descriptive fields onto it.
        /// When no row matches, the null dereference is caught and null is returned.
        /// </summary>
        public company_vehicle updateCompanyVehicle(company_vehicle vehicle_info, LoginInfo LoginUser)
        {
            try
            {
                var v_info = db.company_vehicle.Where(o => o.vehicle_id == vehicle_info.vehicle_id && o.company_id == LoginUser.company).FirstOrDefault();

                v_info.code = vehicle_info.code;
                v_info.description = vehicle_info.description;
                v_info.active = vehicle_info.active;
                v_info.comments = vehicle_info.comments;
                v_info.engine_cubic_capacity = vehicle_info.engine_cubic_capacity;
                v_info.make = vehicle_info.make;
                v_info.model = vehicle_info.model;
                v_info.production_year = vehicle_info.production_year;
                v_info.registration_number = vehicle_info.registration_number;
                // Rewrites the company with the value the row was already matched on, so a vehicle
                // cannot move to another company through this method.
                v_info.company_id = LoginUser.company;
                v_info.last_update = DateTime.Now.Date;
                v_info.last_time = DateTime.Now.TimeOfDay;                              

                db.SaveChanges();
                return v_info;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:updateCompanyVehicle", vehicle_info.vehicle_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Builds a new vehicle from the input fields, with company and creator from LoginUser. Any
        /// id on the input is not copied.
        /// </summary>
        public company_vehicle addCompanyVehicle(company_vehicle vehicle_info, LoginInfo LoginUser)
        {
            try
            {
                company_vehicle v_info = new company_vehicle();

                v_info.code = vehicle_info.code;
                v_info.description = vehicle_info.description;
                v_info.active = vehicle_info.active;
                v_info.comments = vehicle_info.comments;
                v_info.engine_cubic_capacity = vehicle_info.engine_cubic_capacity;
                v_info.make = vehicle_info.make;
                v_info.model = vehicle_info.model;
                v_info.production_year = vehicle_info.production_year;
                v_info.registration_number = vehicle_info.registration_number;
                v_info.company_id = LoginUser.company;
                v_info.last_update = DateTime.Now.Date;
                v_info.last_time = DateTime.Now.TimeOfDay;
                v_info.create_date = DateTime.Now.Date;
                v_info.create_time = DateTime.Now.TimeOfDay;
                v_info.create_user = LoginUser.person_id;
                // New vehicles start deletable, which deleteCompanyVehicle checks before removing.
                v_info.can_delete = true;

                db.company_vehicle.Add(v_info);
                db.SaveChanges();
                return v_info;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:addCompanyVehicle", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// Returns 1 when removed, 0 when not found or when an error was caught, and -1 when
        /// can_delete is false. For example, a vehicle of another company gives 0, because the
        /// lookup does not find it.
        /// </summary>
        public int deleteCompanyVehicle(company_vehicle vehicle_info)
        {
            try
            {
                // The lookup filters on CurrentProfile.LoginUser.company, so the company comes
                // from the current profile rather than from a parameter.
                var v_info = getCompanyVehicleByID(vehicle_info.vehicle_id);
                if (v_info == null)
                {
                    return 0;
                }
                if (!v_info.can_delete)
                {
                    return -1;
                }
                if (v_info != null)
                {
                    db.company_vehicle.Remove(v_info);
                    db.SaveChanges();
                }
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:deleteCompanyCompanyVehicle", vehicle_info.vehicle_id.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Returns null both when no vehicle of the current profile's company has this id and when
        /// the query fails.
        /// </summary>
        public company_vehicle getCompanyVehicleByID(int vehicle_id)
        {
            try
            {
                return db.company_vehicle.Where(o => o.vehicle_id == vehicle_id && o.company_id == CurrentProfile.LoginUser.company).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:getCompanyVehicleByID", vehicle_id.ToString());
                return null;
            }
        }

        #endregion

        #region Company Locations

        /// <summary>
        /// An id of 0 adds the location and any other id updates it. The result is null when the
        /// helper failed.
        /// </summary>
        public company_location AddUpdateCompanyLocation(company_location location_info, LoginInfo LoginUser)
        {
            try
            {
                if (location_info.location_id == 0)
                {
                    location_info = addCompanyLocation(location_info, LoginUser);
                }
                else
                {
                    location_info = updateCompanyLocation(location_info, LoginUser);
                }

                return location_info;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateCompanyLocation", location_info.location_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Saves each location in order and returns one entry per input, with null where an item
        /// failed.
        /// </summary>
        public List<company_location> AddUpdateCompanyLocations(List<company_location> Info, LoginInfo LoginUser)
        {
            try
            {
                List<company_location> company_locations = new List<company_location>();
                foreach (company_location location in Info)
                {
                    company_location l = AddUpdateCompanyLocation(location, LoginUser);
                    company_locations.Add(l);
                }

                return company_locations;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateCompanyLocations", LoginUser.person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Only code, description, active and comments are copied. A location id not found for the
        /// caller's company causes a caught null dereference, and null is returned.
        /// </summary>
        public company_location updateCompanyLocation(company_location location_info, LoginInfo LoginUser)
        {
            try
            {
                var l_info = db.company_location.Where(o => o.location_id == location_info.location_id && o.company_id == LoginUser.company).FirstOrDefault();

                l_info.code = location_info.code;
                l_info.description = location_info.description;
                l_info.active = location_info.active;
                l_info.comments = location_info.comments;
                l_info.company_id = LoginUser.company;
                l_info.last_update = DateTime.Now.Date;
                l_info.last_time = DateTime.Now.TimeOfDay;                

                db.SaveChanges();
                return l_info;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:updateCompanyLocation", location_info.location_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Creates the location under the caller's company with can_delete set to true, so
        /// deleteCompanyCompanyLocation will accept it.
        /// </summary>
        public company_location addCompanyLocation(company_location location_info, LoginInfo LoginUser)
        {
            try
            {
                company_location l_info = new company_location();

                l_info.code = location_info.code;
                l_info.description = location_info.description;
                l_info.active = location_info.active;
                l_info.comments = location_info.comments;
                l_info.company_id = LoginUser.company;
                l_info.last_update = DateTime.Now.Date;
                l_info.last_time = DateTime.Now.TimeOfDay;
                l_info.create_date = DateTime.Now.Date;
                l_info.create_time = DateTime.Now.TimeOfDay;
                l_info.create_user = LoginUser.person_id;
                l_info.can_delete = true;

                db.company_location.Add(l_info);
                db.SaveChanges();
                return l_info;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:addCompanyLocation", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// Same codes as the vehicle delete: 1 removed, 0 not found or error, -1 protected by
        /// can_delete.
        /// </summary>
        public int deleteCompanyCompanyLocation(company_location location_info)
        {
            try
            {
                var l_info = getCompanyLocationByID(location_info.location_id);
                if (l_info == null)
                {
                    return 0;
                }
                if (!l_info.can_delete)
                {
                    return -1;
                }
                if (l_info != null)
                {
                    db.company_location.Remove(l_info);
                    db.SaveChanges();
                }
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:deleteCompanyCompanyLocation", location_info.location_id.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Scoped to CurrentProfile.LoginUser.company, like the other ById lookups in this file.
        /// </summary>
        public company_location getCompanyLocationByID(int location_id)
        {
            try
            {
                return db.company_location.Where(o => o.location_id == location_id && o.company_id == CurrentProfile.LoginUser.company).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:getCompanyLocationByID", location_id.ToString());
                return null;
            }
        }

        #endregion

        #region Company Tags

        /// <summary>
        /// Tags are read and written through SQLExecute rather than db. The stored tag is fetched
        /// by id, checked against the caller's company, its editable fields are overwritten, and
        /// the row is written back with Update.
        /// </summary>
        public CompanyTag updateCompanyTag(CompanyTag companyTag, LoginInfo LoginUser)
        {
            try
            {
                // Requests the first page of up to ten rows, filtered on tag_id equal to the
                // incoming tag's id, with no sorting and no quick filter.
                PagingExtender pagingExtender = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new System.Collections.Generic.List<FilterNode>()
                {
                        new FilterNode("", "", "", "")
                        {
                            // The tag id is passed as text, because the filter value is a string.
                            key = "tag_id",
                            mark = "equals",
                            value = companyTag.tag_id.ToString()
                        }
                },
                    sort = new System.Collections.Generic.List<SortNode>(),
                    quickFilter = new System.Collections.Generic.List<FilterNode>()
                };

                // The using block disposes the SQLExecute context on return, including the early
                // null return.
                using (var context = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<CompanyTag> results = context.Select<CompanyTag>(pagingExtender.GetExtender<CompanyTag>(dbType.MSSQL), false);
                    // A missing tag and a tag of another company both return null, so callers
                    // cannot tell the two cases apart.
                    if (results == null || results.Count == 0 || results[0].company_id != LoginUser.company)
                    {
                        return null;
                    }
                    // Only the first row is used; the tag_id filter is expected to match at most
                    // one tag.
                    results[0].title = companyTag.title;
                    results[0].company_id = LoginUser.company;
                    results[0].description = companyTag.description;
                    results[0].comments = companyTag.comments;
                    results[0].last_user = LoginUser.person_id;
                    // last_update keeps only the date part of the current time.
                    results[0].last_update = DateTime.Now.Date;
                    results[0].type = companyTag.type;

                    context.Update<CompanyTag>(results[0]);

                    return results[0];
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:updateCompanyTag", companyTag.tag_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Builds a new tag with company and creator from LoginUser and inserts it through a
        /// short-lived SQLExecute context. The input's tag_id is not copied.
        /// </summary>
        public CompanyTag addCompanyTag(CompanyTag companyTag, LoginInfo LoginUser)
        {
            try
            {
                CompanyTag taginfo = new CompanyTag();

                using (var context = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    taginfo.company_id = LoginUser.company;
                    taginfo.title = companyTag.title;
                    taginfo.comments = companyTag.comments;
                    taginfo.description = companyTag.description;
                    taginfo.type = companyTag.type;

                    taginfo.create_user = LoginUser.person_id;
                    taginfo.create_date = DateTime.Now.Date;

                    // The insert runs before the context is disposed, and taginfo is returned
                    // after the using block ends.
                    context.Insert(taginfo);
                }
                return taginfo;
            }
            catch (Exception ex)
            {
                // Errors are logged under the addCompanyStore source name, so log searches for
                // this method must use that string.
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:addCompanyStore", LoginUser.username);
                return null;
            }
        }

        #endregion

    }
}
