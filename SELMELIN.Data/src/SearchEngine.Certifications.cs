/*
 * Builds one company's paged list of the system certification catalogue, localized to a requested
 * language. Active system certifications are group-joined with their translations. Each entry
 * takes its title and description from the requested language, then English, then the untranslated
 * value. An entry is flagged active if the company's enabled list holds its id. Title and
 * description filters then narrow the list in memory before the page count and the page slice are
 * computed.
 */
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Dynamic;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        public object Certifications(LoginInfo LoginUser, PagingQuery Paging, string lang)
        {
            #region Add System Certifications
            // Materialized so that the active check in the loop runs against an in-memory list of
            // the company's enabled ids.
            var enabledSystemCertIds = db.company_certification.Where(
                                        cc => cc.company_id == LoginUser.company
                                        ).Select(cc => cc.certification_id).ToList();

            // The group join keeps only certifications with at least one translation whose
            // language matches the requested one or "en", ignoring case. A certification with
            // neither is dropped entirely, so the untranslated fields are used only when a
            // matching translation row carries a null value.
            var sysCerts = from ct in db.sys_company_certification.Where(
                                ct => ct.active == true)
                            join tr in db.sys_company_certification_translation
                            on ct.certification_id equals tr.certification_id into gtr
                            where gtr.Select(t => t.language.ToLower())
                                        .Contains(lang.ToLower())
                             || gtr.Select(t => t.language.ToLower())
                                        .Contains("en")
                            select new { id = ct.certification_id, origtitle = ct.title, origdescr = ct.description, trans = gtr };
            var CertsList = new List<company_custom_certification>();
            foreach (var cert in sysCerts)
            {
                var add = new company_custom_certification();
                // The system certification id is placed in custom_certification_id, so that field
                // carries system ids in the result.
                add.custom_certification_id = cert.id;
                // Language is compared in lowercase on both sides, so "EN" and "en" rows match
                // alike.
                add.title = cert.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.title).FirstOrDefault();
                if (add.title == null)
                {
                    add.title = cert.trans.Where(o => o.language.ToLower() == "en").Select(o => o.title).FirstOrDefault();
                }
                if (add.title == null)
                {
                    add.title = cert.origtitle;
                }
                add.description = cert.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.description).FirstOrDefault();
                if (add.description == null)
                {
                    add.description = cert.trans.Where(o => o.language.ToLower() == "en").Select(o => o.description).FirstOrDefault();

                }
                if (add.description == null)
                {
                    add.description = cert.origdescr;
                }
                // An entry is marked active when the company has enabled that certification.
                add.active = enabledSystemCertIds.Contains(cert.id);
                CertsList.Add(add);
            }
            #endregion
            #region Paging
            // Filters apply one after another, each narrowing the previous result. Keys other than
            // "title" and "description", and marks other than "equals" and "like", leave the list
            // unchanged.
            foreach (var filter in Paging.filter)
            {
                switch (filter.key)
                {
                    case "title":
                        if (filter.mark == "equals")
                        {
                            CertsList = CertsList.Where(p => p.title.ToLower() == filter.value.ToLower()).ToList();
                        }
                        if (filter.mark == "like")
                        {
                            CertsList = CertsList.Where(p => p.title.ToLower().Contains(filter.value.ToLower())).ToList();
                        }
                        break;

                    case "description":
                        if (filter.mark == "equals")
                        {
                            CertsList = CertsList.Where(p => p.description.ToLower() == filter.value.ToLower()).ToList();
                        }
                        if (filter.mark == "like")
                        {
                            CertsList = CertsList.Where(p => p.description.ToLower().Contains(filter.value.ToLower())).ToList();
                        }
                        break;

                }
            }
            List<company_custom_certification> certifications = null;
            Int32 pageCount = 0;
            Int32 elementCount = 0;
            if (CertsList != null)
            {
                Int32 remainder = 0;
                elementCount = CertsList.Count;
                // Ceiling division: 23 elements with pageSize 10 give 23/10 = 2, and the remainder
                // of 3 raises it to 3 pages. A pageSize of 0 throws DivideByZeroException here.
                pageCount = elementCount / Convert.ToInt32(Paging.pageSize);
                Math.DivRem(elementCount, Convert.ToInt32(Paging.pageSize), out remainder);
                if (remainder > 0)
                {
                    pageCount++;
                }
                // pageIndex is 1-based, so pageIndex 2 with pageSize 10 skips 10 elements and
                // takes up to 10. The last page may be shorter, and an index past the end yields
                // an empty list.
                certifications = CertsList.Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1))
                                            .Take(Convert.ToInt32(Paging.pageSize))
                                            .ToList();
            }
            #endregion
            // Returned as an anonymous object, so callers see it only through the names pageCount,
            // elementCount and certifications.
            return new { pageCount = pageCount, elementCount = elementCount, certifications = certifications };
        }
    }
}
