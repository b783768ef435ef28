using BTInfra.Data;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs.Subscription;
using System.Data.Entity;
using SELMELIN.POCOs.ProductInventory;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.StockAssembly;
using SELMELIN.Data.Entity.Enums;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.Data.Repositories.Classes.MarketPlaceItem;
using SELMELIN.POCOs.View.MarketPlace;
using SELMELIN.POCOs.DTOs;
using SELMELIN.POCOs.View.Magazine;
using SELMELIN.POCOs;
using SELMELIN.POCOs.View.Subscription;
using System.Dynamic;
using SELMELIN.POCOs.Helpers;
using SELMELIN.Utilities;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
    }
}
