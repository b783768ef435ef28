/*
 * Defines a read-only repository over points of interest, joining each company_poi row to its type
 * and to its group-membership rows. It can be built from a connection string and provider name, or
 * from an existing DapperContext. Only selectSql and countSql return SQL. Reading the insert,
 * update or delete SQL throws NotSupportedException, so this repository cannot change POI data.
 */
using BTInfra.Data.Dapper;
using log4net;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs;
using System;
using System.Web;

namespace SELMELIN.Data.Repositories.Classes
{
    public class SearchPoiRepository : DapperRepository<POCOs.Poi>
    {
        public SearchPoiRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public SearchPoiRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // The LEFT OUTER JOIN to company_group_poi_detail lets {where} filter on group
                // columns, but a POI that belongs to several groups comes back once per group.
                // When a POI's type has no company_poi_type row, the second type_name column is
                // null rather than the row being dropped.
                return @"SELECT	company_poi.id,company_poi.company_id,company_poi.latitude,company_poi.longitude,company_poi.type,company_poi.deleted,company_poi.address,company_poi.description,company_poi.name,company_poi.phone,company_poi.afm,company_poi.doy,company_poi.aware,company_poi.type_name,company_poi.last_date,company_poi.last_user,company_poi.create_date,company_poi.create_user,
	                            company_poi.parametre_1,company_poi.parametre_2,company_poi.parametre_3,company_poi.parametre_4,company_poi.parametre_5,company_poi.parametre_6,company_poi.parametre_7,company_poi.parametre_8,company_poi.parametre_9,company_poi.parametre_10,company_poi.parametre_11,company_poi.parametre_12,
                                company_poi.parametre_13,company_poi.parametre_14,company_poi.parametre_15,company_poi.parametre_16,company_poi.parametre_17,company_poi.parametre_18,company_poi.parametre_19,company_poi.parametre_20,
                                company_poi.mobile_id,company_poi.postal_code, company_poi.code, company_poi.comments, company_poi.municipality, company_poi.area, company_poi.district, company_poi.brand, company_poi.sys_origin, company_poi_type.type_name type_name
                        FROM company_poi
                                LEFT JOIN company_poi_type ON company_poi.type = company_poi_type.id
                                LEFT OUTER JOIN company_group_poi_detail ON company_group_poi_detail.poi_id = company_poi.id
	                             {where} {orderby}";
            }
        }

        /// <summary>
        /// The joins match selectSql, so a filter on group-detail columns is valid here too.
        /// Because the count is over joined rows, a POI in two groups adds 2, the same number of
        /// rows the select returns for it.
        /// </summary>
        public override string countSql
        {
            get
            {
                // This count joins company_poi_type with a left join, so it counts POIs
                // whether or not their type matches a company_poi_type row.
                return @"
                  SELECT 
                    count(company_poi.id) 
                  FROM company_poi
                  LEFT JOIN company_poi_type ON company_poi.type = company_poi_type.id
                  LEFT OUTER JOIN company_group_poi_detail ON company_group_poi_detail.poi_id = company_poi.id
                  {where};";
            }
        }

        /// <summary>
        /// The exception is thrown when the property is read, not when the repository is built, so
        /// construction still succeeds.
        /// </summary>
        public override string insertSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string updateSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string deleteSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }
    }
}
