using BTInfra.Data;
using SELMELIN.Data.Constant;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System.Data.SqlClient;
using System.Web;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs.CustomObject;
using SELMELIN.Data.Helpers;
using SELMELIN.Data.Mobile.Objects;
using Dapper;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SELMELIN.POCOs.Models;
using System.Resources;
using SELMELIN.Data.EntityModels.Generic;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
      
    }
}
