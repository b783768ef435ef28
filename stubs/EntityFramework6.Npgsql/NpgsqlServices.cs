// Stand-in EF6 provider for PostgreSQL over Npgsql (the package EntityFramework6.Npgsql is not served):
// the provider services EF6 finds for providerName "Npgsql"; they build Npgsql commands from EF's command trees.
using System;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using NpgsqlTypes;

namespace Npgsql
{
    /// <summary>
    /// This stub overrides only command building and manifest lookup. EntityFramework6.Npgsql's
    /// services also create, test for and drop databases. Here those calls fall to
    /// DbProviderServices, which throws ProviderIncompatibleException.
    /// </summary>
    public class NpgsqlServices : DbProviderServices
    {
        public static NpgsqlServices Instance { get; } = new NpgsqlServices();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = new NpgsqlCommand();
            var generator = new NpgsqlSqlGenerator((NpgsqlProviderManifest)providerManifest);
            command.CommandText = generator.Generate(commandTree);
            foreach (var parameter in commandTree.Parameters)
            {
                command.Parameters.Add(CreateParameter(parameter.Key, parameter.Value, null));
            }
            foreach (var constant in generator.Constants)
            {
                command.Parameters.Add(CreateParameter(constant.Item1, constant.Item2.ResultType, constant.Item2.Value));
            }
            return CreateCommandDefinition(command);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            var wasClosed = connection.State != ConnectionState.Open;
            if (wasClosed)
            {
                connection.Open();
            }
            try
            {
                return connection.ServerVersion;
            }
            finally
            {
                if (wasClosed)
                {
                    connection.Close();
                }
            }
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new NpgsqlProviderManifest(manifestToken);
        }

        protected override void SetDbParameterValue(DbParameter parameter, TypeUsage parameterType, object value)
        {
            parameter.Value = value ?? DBNull.Value;
        }

        internal static NpgsqlParameter CreateParameter(string name, TypeUsage type, object value)
        {
            var parameter = new NpgsqlParameter(name, NpgsqlDbTypeOf(type));
            parameter.Value = value ?? DBNull.Value;
            return parameter;
        }

        // The Npgsql type of a parameter, from the store type where EF gives one, else from the EDM type.
        internal static NpgsqlDbType NpgsqlDbTypeOf(TypeUsage type)
        {
            switch (type.EdmType.Name)
            {
                case "varchar": return NpgsqlDbType.Varchar;
                case "bpchar": return NpgsqlDbType.Char;
                case "date": return NpgsqlDbType.Date;
                case "interval": return NpgsqlDbType.Interval;
            }
            switch (((PrimitiveType)type.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean: return NpgsqlDbType.Boolean;
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16: return NpgsqlDbType.Smallint;
                case PrimitiveTypeKind.Int32: return NpgsqlDbType.Integer;
                case PrimitiveTypeKind.Int64: return NpgsqlDbType.Bigint;
                case PrimitiveTypeKind.Single: return NpgsqlDbType.Real;
                case PrimitiveTypeKind.Double: return NpgsqlDbType.Double;
                case PrimitiveTypeKind.Decimal: return NpgsqlDbType.Numeric;
                case PrimitiveTypeKind.String: return NpgsqlDbType.Text;
                case PrimitiveTypeKind.DateTime: return NpgsqlDbType.Timestamp;
                case PrimitiveTypeKind.DateTimeOffset: return NpgsqlDbType.TimestampTz;
                case PrimitiveTypeKind.Time: return NpgsqlDbType.Time;
                case PrimitiveTypeKind.Binary: return NpgsqlDbType.Bytea;
                case PrimitiveTypeKind.Guid: return NpgsqlDbType.Uuid;
                default: throw new NotSupportedException("The Npgsql provider has no parameter type for " + type.EdmType.FullName + ".");
            }
        }
    }
}
