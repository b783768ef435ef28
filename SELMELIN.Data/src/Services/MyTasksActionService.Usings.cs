using System.Dynamic;
using SELMELIN.POCOs;
using SELMELIN.Data.Repositories;
using System.Drawing.Imaging;
using BTInfra.Data;
using SELMELIN.POCOs.Tasks;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using System.Web;
using log4net;
using log4net.Repository.Hierarchy;
using System.Dynamic;
using System.Linq.Dynamic;
using System.Data.SqlClient;
using C1.C1Excel;


using BarcodeLib;

#pragma warning disable CS1072, CS1591

namespace SELMELIN.Data.Services
{
    public partial class MyTasksActionService
    {
    }
}
