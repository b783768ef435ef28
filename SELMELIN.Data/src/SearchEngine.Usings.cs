using BTInfra.Data;
using SELMELIN.Data.EntityModels;
using System.Data.Entity;
using SELMELIN.POCOs.Company;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.Data.Repositories.Classes.MarketPlaceItem;
using SELMELIN.POCOs;
using System.Dynamic;
using SELMELIN.POCOs.Helpers;
using SELMELIN.Utilities;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
    }
}
