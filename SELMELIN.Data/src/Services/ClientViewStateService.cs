/*
 * Passes client view-state reads and upserts through to one ClientViewStateRepo, which the
 * constructor builds from the connection string and provider. Each method returns the repository's
 * result unchanged. The ClientViewState overloads only unpack its group, attribute, person and
 * company fields into the repository's arguments.
 */
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.POCOs.Infrastructure;
using System.Collections.Generic;

namespace SELMELIN.Data.Services
{
    public class ClientViewStateService
    {
        string dbconnstr { get; set; }
        string dbprovider { get; set; }

        private ClientViewStateRepo _vsRepo { get; set; }
        
        public ClientViewStateService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;

            _vsRepo = new ClientViewStateRepo(dbConnString, dbProvider, "");
        }

        public bool UpsertViewStateAttribute(ClientViewState data)
        {
            return _vsRepo.UpsertViewStateAttribute(data);
        }

        public ViewState GetViewStateAttribute(ClientViewState data)
        {
            return _vsRepo.GetViewStateAttribute(data.groupcode, data.attr_code, data.person_id, data.company_id);
        }

        public List<ViewState> GetViewStateAttributes(ClientViewState data)
        {
            return _vsRepo.GetViewStateAttributes(data.groupcode, data.person_id, data.company_id);
        }

        /// <summary>
        /// This is the same lookup as the overload above, with pageCode passed where that one
        /// passes groupcode as the first repository argument.
        /// </summary>
        public List<ViewState> GetViewStateAttributes(string pageCode, int personID, int companyID)
        {
            return _vsRepo.GetViewStateAttributes(pageCode, personID, companyID);
        }

    }
}
