using BTInfra.Data;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System.Data.SqlClient;
using System.Web;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Mobile.Objects;
using Dapper;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Resources;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
      
    }
}
