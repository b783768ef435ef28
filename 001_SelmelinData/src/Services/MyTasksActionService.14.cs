using System.Dynamic;
using SELMELIN.POCOs;
using SELMELIN.Data.Repositories;
using System.Drawing.Imaging;
using BTInfra.Data;
using SELMELIN.POCOs.Tasks;
using Microsoft.Win32.TaskScheduler;
using SELMELIN.POCOs.ViewModels;
using SELMELIN.POCOs.DTO;
using SELMELIN.Data.Extensions;
using SELMELIN.POCOs.DTO.GPS;
using SELMELIN.Utilities.Services;
using SELMELIN.Data.Helpers;
using SELMELIN.POCOs.DTO.Billing;
using SELMELIN.POCOs.Enumerators.Billing;
using SELMELIN.POCOs.Service;
using Newtonsoft.Json;
using SELMELIN.POCOs.DTO.TaskFlags;
using System.Web;
using SELMELIN.POCOs.Helper;
using log4net;
using SELMELIN.Data.Helpers.TaskSchedulerHelper;
using SELMELIN.POCOs.DTO.Account;
using SELMELIN.POCOs.Service.Doner;
using log4net.Repository.Hierarchy;
using SELMELIN.Utilities.Services.LoggerService;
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
