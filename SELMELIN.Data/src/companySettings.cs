/*
 * Gathers a company's editable settings: the company entity, its addresses, two lists of custom
 * certifications, business types and financial info. updateBasicInfoOfCompany copies a fixed set
 * of basic fields from the held company onto another company object and leaves every other member
 * of that target untouched.
 */
using SELMELIN.Data.EntityModels;
using System.Collections.Generic;

namespace SELMELIN.Data
{
    public class companySettings
    {
        private company _company;
        public company company
        {
            get { return _company; }
            set { _company = value; }
        }

        private List<company_addresses> _companyAddresses;
        public List<company_addresses> companyAddresses
        {
            get { return _companyAddresses; }
            set { _companyAddresses = value; }
        }

        /// <summary>
        /// Both certification lists use the company_custom_certification type but are kept as
        /// separate lists; nothing here keeps them in step.
        /// </summary>
        private List<company_custom_certification> _company_certifications;
        public List<company_custom_certification> company_certifications
        {
            get { return _company_certifications; }
            set { _company_certifications = value; }
        }

        private List<company_custom_certification> _company_custom_certifications;
        public List<company_custom_certification> company_custom_certifications
        {
            get { return _company_custom_certifications; }
            set { _company_custom_certifications = value; }
        }

        private List<CompanyBusinessType> _company_business_types;
        public List<CompanyBusinessType> company_business_types
        {
            get { return _company_business_types; }
            set { _company_business_types = value; }
        }

        private company_financial_info _company_financial_info;
        public company_financial_info company_financial_info
        {
            get { return _company_financial_info; }
            set { _company_financial_info = value; }
        }

        /// <summary>
        /// Copies thirteen fields, from description through default_expense_title, onto
        /// compToUpdate. this.company must be set, and the method only assigns members, so the ref
        /// argument itself is never replaced.
        /// </summary>
        public void updateBasicInfoOfCompany(ref company compToUpdate)
        {
            compToUpdate.description = this.company.description;
            compToUpdate.name = this.company.name;
            compToUpdate.primeaddress = this.company.primeaddress;
            compToUpdate.comments = this.company.comments;
            compToUpdate.industry = this.company.industry;
            // Each value is copied as it is, so a null or empty field in the held company
            // overwrites the target's value.
            compToUpdate.is_public = this.company.is_public;
            compToUpdate.preferred_lang = this.company.preferred_lang;
            compToUpdate.primary_contact = this.company.primary_contact;
            compToUpdate.website_url = this.company.website_url;
            compToUpdate.facebook_link = this.company.facebook_link;
            compToUpdate.twitter_link = this.company.twitter_link;
            compToUpdate.linkedin_link = this.company.linkedin_link;
            compToUpdate.default_expense_title = this.company.default_expense_title;
        }
    }
}
