/*
 * Declares a public class whose only member is an empty parameterless constructor, so its
 * instances carry no state.
 */
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using System.Dynamic;
using Dapper;
using BTInfra.Data;
using System.Data.SqlClient;
using SELMELIN.POCOs;
using SELMELIN.Data.Repositories.Classes.Magazine;

namespace SELMELIN.Data
{
    public class verificationManager
    {
        public verificationManager()
        {
        }
    }
}
