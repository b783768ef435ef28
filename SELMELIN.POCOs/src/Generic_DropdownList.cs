/*
 * Defines small view-model shapes for dropdowns and multiple-choice inputs. Generic_DropdownList,
 * Generic_DropdownListString, Generic_GroupedDropdownList and Generic_ListItem each hold one
 * option, and the container classes group two or three such lists. MultipleChoiceItem<T> turns an
 * int-keyed option or list item into a selectable item with an Id, a Description, an optional Icon
 * and typed extra data. Properties with explicit backing fields only read and write that field, so
 * they behave like auto-properties.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using SELMELIN.Utilities;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// One int-valued option with display text and free comments; an unset value reads as 0 and
    /// unset strings read as null.
    /// </summary>
    public class Generic_DropdownList
    {
        private int _value;  
        private string _text;
        private string _comments;

        public int value  
        {  
            get  
            {  
                return _value;  
            }  
            set  
            {  
                _value = value;  
            }  
        }

        public string text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }
        
        public string comments
        {
            get
            {
                return _comments;
            }
            set
            {
                _comments = value;
            }
        }
    }

    /// <summary>
    /// Holds two independent option lists that are returned together.
    /// </summary>
    public class MultipleDropdownList
    {
        public List<Generic_DropdownList> firstDropdownList { get; set; }
        public List<Generic_DropdownList> secondDropdownList { get; set; }
    }

    /// <summary>
    /// Same shape with three lists; each list is null until assigned.
    /// </summary>
    public class ThreeDropdownList
    {
        public List<Generic_DropdownList> firstDropdownList { get; set; }
        public List<Generic_DropdownList> secondDropdownList { get; set; }
        public List<Generic_DropdownList> thirdDropdownList { get; set; }

    }

    /// <summary>
    /// Variant whose value is a string instead of an int, and which has no comments field.
    /// </summary>
    public class Generic_DropdownListString
    {
        private string _value;
        private string _text;

        public string value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public string text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }
    }

    /// <summary>
    /// An option that carries its own group. value_option and text_option describe the option, and
    /// value_optgroup and text_optgroup describe the group it falls under, so a single flat list
    /// can be regrouped by value_optgroup.
    /// </summary>
    public class Generic_GroupedDropdownList
    {
        private int _value_option;
        private string _text_option;
        private int _value_optgroup;
        private string _text_optgroup;

        public int value_option
        {
            get
            {
                return _value_option;
            }
            set
            {
                _value_option = value;
            }
        }
        public string text_option
        {
            get
            {
                return _text_option;
            }
            set
            {
                _text_option = value;
            }
        }
        public int value_optgroup
        {
            get
            {
                return _value_optgroup;
            }
            set
            {
                _value_optgroup = value;
            }
        }
        public string text_optgroup
        {
            get
            {
                return _text_optgroup;
            }
            set
            {
                _text_optgroup = value;
            }
        }

    }

    /// <summary>
    /// Couples a flat list of grouped options with a separate list of group descriptors, typed as
    /// Generic_ListItem.
    /// </summary>
    public class GenericOptgroupOption
    {
        public List<Generic_GroupedDropdownList> option_list { get; set; }
        public List<Generic_ListItem> optgroup_list { get; set; }
    }

    /// <summary>
    /// Holds two such option/group sets side by side.
    /// </summary>
    public class MultipleOptgroupOption
    {
        public GenericOptgroupOption firstOptGroupOption { get; set; }
        public GenericOptgroupOption secondOptGroupOption { get; set; }
    }

    /// <summary>
    /// General list item with both int and string identifiers; customid and custom_int_id are
    /// independent of id, and the ints default to 0.
    /// </summary>
    public class Generic_ListItem
    {
        private int _id;
        private string _description;
        private string _code;
        private string _customid;
        private int _custom_int_id;

        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        public string description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }
        public string code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
            }
        }
        public string customid
        {
            get
            {
                return _customid;
            }
            set
            {
                _customid = value;
            }
        }
        public int custom_int_id
        {
            get
            {
                return _custom_int_id;
            }
            set
            {
                _custom_int_id = value;
            }
        }
    }

    /// <summary>
    /// Selectable item whose ExtraData type is chosen by the caller; IsSelected starts false and
    /// ExtraData starts as default(T).
    /// </summary>
    public class MultipleChoiceItem<T>
    {
        public MultipleChoiceItem() { }
        /// <summary>
        /// Copies value into Id and text into Description. Icon stays null because a dropdown
        /// option has no code. A null src throws NullReferenceException.
        /// </summary>
        public MultipleChoiceItem(Generic_DropdownList src)
        {
            Id = src.value;
            Description = src.text;
        }
        /// <summary>
        /// Maps id to Id, description to Description and code to Icon; customid and custom_int_id
        /// are not carried over.
        /// </summary>
        public MultipleChoiceItem(Generic_ListItem src)
        {
            Id = src.id;
            Description = src.description;
            Icon = src.code;
        }
        public int Id { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public T ExtraData { get; set; }
        public bool IsSelected { get; set; }
    }
}
