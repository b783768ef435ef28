/*
 * Lists the active predefined certifications that a company has not yet adopted, localized to a
 * requested language, then filters and pages them. A query joins the system certifications with
 * their translations and drops any certification the company already has. Each remaining row
 * becomes a company_custom_certification whose title and description fall back from the requested
 * language to English to the untranslated text. Title and description filters then narrow the list
 * in memory, and the method returns the page count, total matches and the requested page.
 */
using BarcodeLib;
using log4net;
using Npgsql;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Dynamic;
using System.Linq.Expressions;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using DataAnnotationsExtensions;

using System.Security.AccessControl;
using System.Security.Principal;
using SELMELIN.Utilities;

using System.Data;
using Binarytree.Data;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        public object CertificationsNonSelected(LoginInfo LoginUser, PagingQuery Paging, string lang)
        {

            // The company's adopted certification IDs are loaded into a list first, so the query
            // below can exclude them.
            var companyPredefCertsIDs = db.company_certification.Where(cc => cc.company_id == LoginUser.company).Select(cc => cc.certification_id).ToList();

            // The group join collects all translations of each certification into gt. A
            // certification is kept only if one of its translations is in the requested language
            // or English, matched case-insensitively, so one with neither is left out even though
            // it has an original title.
            var predefCerts = (from ct in db.sys_company_certification.Where(ct => ct.active == true)
                               join
                                  tr in db.sys_company_certification_translation
                                 on ct.certification_id equals tr.certification_id into gt
                               where ((gt.Select(t => t.language.ToLower())).Contains(lang.ToLower()) || (gt.Select(t => t.language.ToLower())).Contains("en")) && !companyPredefCertsIDs.Contains(ct.certification_id)
                               select new
                               {
                                   id = ct.certification_id,
                                   origtitle = ct.title,
                                   origdescr = ct.description,
                                   trans = gt
                               });


            var certifications = new List<company_custom_certification>();
            foreach (var ct in predefCerts)
            {
                var cs = new company_custom_certification();
                cs.custom_certification_id = ct.id;
                // The title comes from the requested-language translation if there is one,
                // otherwise from the English one, otherwise from the certification's own title.
                cs.title =
                    (from tr in ct.trans where tr.language.ToLower() == lang.ToLower() select tr.title)
                    .FirstOrDefault();

                if (cs.title == null)
                {
                    cs.title =
                        (from tr in ct.trans where tr.language.ToLower() == "en" select tr.title)
                        .FirstOrDefault();
                }
                if (cs.title == null)
                {
                    cs.title = ct.origtitle;
                }

                // The description uses the same order of fallbacks as the title, chosen on its
                // own, so a translation's null description can fall through to English even when
                // its title did not.
                cs.description =
                    (from tr in ct.trans where tr.language.ToLower() == lang.ToLower() select tr.description)
                    .FirstOrDefault();

                if (cs.description == null)
                {
                    cs.description =
                        (from tr in ct.trans where tr.language.ToLower() == "en" select tr.description)
                        .FirstOrDefault();
                }
                if (cs.description == null)
                {
                    cs.description = ct.origdescr;
                }

                if (companyPredefCertsIDs.Contains(ct.id))
                {
                    cs.active = true;
                }
                else
                {
                    cs.active = false;
                }

                certifications.Add(cs);
            }


            // Filters are applied one after another, so several of them combine as AND. Keys other
            // than title and description, and marks other than equals and like, leave the list
            // unchanged.
            foreach (FilterNode filter in Paging.filter)
            {
                switch (filter.key)
                {
                    case "title":
                        if (filter.mark == "equals") { certifications = certifications.Where(p => p.title.ToLower() == filter.value.ToLower()).ToList(); }
                        if (filter.mark == "like") { certifications = certifications.Where(p => p.title.ToLower().Contains(filter.value.ToLower())).ToList(); }
                        break;
                    case "description":
                        if (filter.mark == "equals") { certifications = certifications.Where(p => p.description.ToLower() == filter.value.ToLower()).ToList(); }
                        if (filter.mark == "like") { certifications = certifications.Where(p => p.description.ToLower().Contains(filter.value.ToLower())).ToList(); }
                        break;
                }
            }

            List<company_custom_certification> certsPage = null;
            int pagesCount = 0;
            int records = 0;

            if (certifications != null)
            {
                int pagesize;
                records = certifications.Count();
                // The page count is rounded up. With 23 records and pageSize 10, 23 / 10 gives 2,
                // the remainder 3 adds one page, and the result is 3.
                pagesCount = records / System.Convert.ToInt32(Paging.pageSize);
                Math.DivRem(records, System.Convert.ToInt32(Paging.pageSize), out pagesize);
                if (pagesize > 0) { pagesCount = pagesCount + 1; }

                // pageIndex counts from 1. With pageSize 10 and pageIndex 3, 20 items are skipped
                // and the last 3 are returned.
                certsPage = certifications.Skip(System.Convert.ToInt32(Paging.pageSize) * (System.Convert.ToInt32(Paging.pageIndex) - 1)).Take(System.Convert.ToInt32(Paging.pageSize)).ToList();
            }


            // records is the count after filtering but before paging, so the client can show the
            // total number of matches.
            return new { pagesCount = pagesCount, records = records, items = certsPage };

        }
    }
}
