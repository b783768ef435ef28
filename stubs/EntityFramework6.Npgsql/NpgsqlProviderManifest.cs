// Stand-in EF6 provider for PostgreSQL over Npgsql (the package EntityFramework6.Npgsql is not served):
// the provider manifest, mapping EDM primitive types to PostgreSQL store types and back.
using System;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Text;
using System.Xml;

namespace Npgsql
{
    public class NpgsqlProviderManifest : DbXmlEnabledProviderManifest
    {
        public NpgsqlProviderManifest(string serverVersion)
            : base(XmlReader.Create(typeof(NpgsqlProviderManifest).Assembly.GetManifestResourceStream("Npgsql.NpgsqlProviderManifest.xml")))
        {
            ServerVersion = serverVersion;
        }

        public string ServerVersion { get; private set; }

        /// <summary>
        /// This stub throws for every informationType, unlike the EntityFramework6.Npgsql manifest,
        /// which returns its embedded store schema definition and mapping here.
        /// </summary>
        protected override XmlReader GetDbInformation(string informationType)
        {
            // No store schema definition or mapping: the context maps to existing tables and reverse engineering
            // through the provider is not offered.
            throw new ProviderIncompatibleException("The Npgsql provider manifest does not provide " + informationType + ".");
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var name = storeType.EdmType.Name;
            var edm = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            switch (edm.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String:
                    var maxLength = FacetInt(storeType, "MaxLength");
                    var fixedLength = name == "bpchar";
                    return maxLength.HasValue && name != "text"
                        ? TypeUsage.CreateStringTypeUsage(edm, true, fixedLength, maxLength.Value)
                        : TypeUsage.CreateStringTypeUsage(edm, true, fixedLength);
                case PrimitiveTypeKind.Decimal:
                    var precision = FacetByte(storeType, "Precision");
                    var scale = FacetByte(storeType, "Scale");
                    return precision.HasValue && scale.HasValue
                        ? TypeUsage.CreateDecimalTypeUsage(edm, precision.Value, scale.Value)
                        : TypeUsage.CreateDecimalTypeUsage(edm);
                case PrimitiveTypeKind.Binary:
                    return TypeUsage.CreateBinaryTypeUsage(edm, false);
                case PrimitiveTypeKind.DateTime:
                    return TypeUsage.CreateDateTimeTypeUsage(edm, FacetByte(storeType, "Precision"));
                case PrimitiveTypeKind.DateTimeOffset:
                    return TypeUsage.CreateDateTimeOffsetTypeUsage(edm, FacetByte(storeType, "Precision"));
                case PrimitiveTypeKind.Time:
                    return TypeUsage.CreateTimeTypeUsage(edm, FacetByte(storeType, "Precision"));
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edm);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var primitive = edmType.EdmType as PrimitiveType;
            if (primitive == null)
            {
                throw new ArgumentException("The Npgsql provider maps only primitive types, not " + edmType.EdmType.FullName + ".");
            }
            switch (primitive.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean:
                    return Default("bool");
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16:
                    return Default("int2");
                case PrimitiveTypeKind.Int32:
                    return Default("int4");
                case PrimitiveTypeKind.Int64:
                    return Default("int8");
                case PrimitiveTypeKind.Single:
                    return Default("float4");
                case PrimitiveTypeKind.Double:
                    return Default("float8");
                case PrimitiveTypeKind.Decimal:
                    var precision = FacetByte(edmType, "Precision");
                    var scale = FacetByte(edmType, "Scale");
                    return precision.HasValue && scale.HasValue
                        ? TypeUsage.CreateDecimalTypeUsage(StoreTypeNameToStorePrimitiveType["numeric"], precision.Value, scale.Value)
                        : TypeUsage.CreateDecimalTypeUsage(StoreTypeNameToStorePrimitiveType["numeric"]);
                case PrimitiveTypeKind.String:
                    var maxLength = FacetInt(edmType, "MaxLength");
                    var fixedLength = FacetBool(edmType, "FixedLength") == true;
                    if (fixedLength)
                    {
                        return TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["bpchar"], true, true, maxLength ?? 1);
                    }
                    return maxLength.HasValue
                        ? TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["varchar"], true, false, maxLength.Value)
                        : TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["text"], true, false);
                case PrimitiveTypeKind.DateTime:
                    return TypeUsage.CreateDateTimeTypeUsage(StoreTypeNameToStorePrimitiveType["timestamp"], FacetByte(edmType, "Precision"));
                case PrimitiveTypeKind.DateTimeOffset:
                    return TypeUsage.CreateDateTimeOffsetTypeUsage(StoreTypeNameToStorePrimitiveType["timestamptz"], FacetByte(edmType, "Precision"));
                case PrimitiveTypeKind.Time:
                    return TypeUsage.CreateTimeTypeUsage(StoreTypeNameToStorePrimitiveType["time"], FacetByte(edmType, "Precision"));
                case PrimitiveTypeKind.Binary:
                    return TypeUsage.CreateBinaryTypeUsage(StoreTypeNameToStorePrimitiveType["bytea"], false);
                case PrimitiveTypeKind.Guid:
                    return Default("uuid");
                default:
                    throw new NotSupportedException("The Npgsql provider has no store type for " + primitive.PrimitiveTypeKind + ".");
            }
        }

        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = '\\';
            return true;
        }

        public override string EscapeLikeArgument(string argument)
        {
            var sb = new StringBuilder(argument.Length);
            foreach (var c in argument)
            {
                if (c == '\\' || c == '%' || c == '_')
                {
                    sb.Append('\\');
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        public override bool SupportsInExpression()
        {
            return true;
        }

        private TypeUsage Default(string storeTypeName)
        {
            return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType[storeTypeName]);
        }

        private static Facet Find(TypeUsage type, string facetName)
        {
            Facet facet;
            if (type.Facets.TryGetValue(facetName, false, out facet) && facet.Value != null && !facet.IsUnbounded)
            {
                return facet;
            }
            return null;
        }

        private static int? FacetInt(TypeUsage type, string facetName)
        {
            var facet = Find(type, facetName);
            return facet == null ? null : Convert.ToInt32(facet.Value);
        }

        private static byte? FacetByte(TypeUsage type, string facetName)
        {
            var facet = Find(type, facetName);
            return facet == null ? null : Convert.ToByte(facet.Value);
        }

        private static bool? FacetBool(TypeUsage type, string facetName)
        {
            var facet = Find(type, facetName);
            return facet == null ? null : (bool)facet.Value;
        }
    }
}
