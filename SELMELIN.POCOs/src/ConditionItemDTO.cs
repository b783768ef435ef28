/*
 * Carries one item attached to a SPIF condition: its id, code, brand, name, exclusion flag and
 * type. One constructor fills only the identity fields and another fills the full display set.
 */
using System;

namespace SELMELIN.POCOs
{
    [Serializable]
    public class ConditionItemDTO
    {
        public int condition_id { get; set; }
        public int id { get; set; }
        public string code { get; set; }
        public string brand { get; set; }
        public string item_name { get; set; }
        public int is_excluded { get; set; }
        public int type { get; set; }

        /// <summary>
        /// These four members are marked Ignore in ConditionItemDTOMap, so they travel with the
        /// object but are not read from the details table.
        /// </summary>
        public int level_of_exclusion { get; set; }
        public decimal allowed_pct { get; set; }

        public int spif_id { get; set; }
        public int company_id { get; set; } // needed for query only


        public ConditionItemDTO()
        {
        }

        public ConditionItemDTO(int itemID, string itemCode, int itemType, int conditionID = 0)
        {
            this.id = itemID;
            this.code = itemCode;
            this.type = itemType;

            // A conditionID of zero or less, including the default, leaves condition_id at 0, so
            // callers with no condition need not pass one.
            if (conditionID > 0)
            {
                this.condition_id = conditionID;
            }
        }

        public ConditionItemDTO(int condID, int itemID, string code, string brand, string name, int type)
        {
            this.condition_id = condID;
            this.id = itemID;
            this.code = code;
            this.brand = brand;
            this.item_name = name;
            this.type = type;
        }
    }
}
