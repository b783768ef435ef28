/*
 * Builds two tables whose names carry this process's id, maps a throwaway EF6 context onto them
 * and checks that LINQ queries, saves, updates and deletes through the Npgsql provider give the
 * expected results. Suffix ties the context's table mapping and the raw SQL to the same tables.
 * The tables must be created by SQL before the context is used, because the context's initializer
 * is off. The finally block drops both tables whether or not an assert fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Diagnostics;
using System.Linq;
using Xunit;

namespace SELMELIN.Data.Tests
{
    // The stand-in EF6 provider for Npgsql, through a throwaway context over its own tables.
    public class EfProviderTests
    {
        /// <summary>
        /// The process id keeps these tables apart from those of another test run on the same
        /// database.
        /// </summary>
        static readonly string Suffix = "_" + Process.GetCurrentProcess().Id;

        public class efp_customer
        {
            [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
            public int customer_id { get; set; }
            [MaxLength(50)]
            public string name { get; set; }
            public DateTime created { get; set; }
            public decimal balance { get; set; }
            public bool active { get; set; }
            public TimeSpan? call_time { get; set; }
            public virtual ICollection<efp_order> orders { get; set; }
        }

        public class efp_order
        {
            [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
            public int order_id { get; set; }
            public int customer_id { get; set; }
            public int amount { get; set; }
            public string note { get; set; }
        }

        public class EfpContext : DbContext
        {
            static EfpContext()
            {
                // With no initializer, EF neither creates nor checks the database, so the tables
                // exist only through the CREATE TABLE statements in the test.
                Database.SetInitializer<EfpContext>(null);
            }

            public EfpContext() : base("name=EntityContext") { }

            public DbSet<efp_customer> customers { get; set; }
            public DbSet<efp_order> orders { get; set; }

            protected override void OnModelCreating(DbModelBuilder builder)
            {
                // Without pluralizing, the names given to ToTable are used unchanged and match the
                // raw SQL below.
                builder.Conventions.Remove<PluralizingTableNameConvention>();
                builder.HasDefaultSchema("public");
                builder.Entity<efp_customer>().ToTable("efp_customer" + Suffix);
                builder.Entity<efp_order>().ToTable("efp_order" + Suffix);
                // Each order needs a customer through customer_id, which is the link that Include
                // and c.orders follow.
                builder.Entity<efp_customer>().HasMany(c => c.orders).WithRequired().HasForeignKey(o => o.customer_id);
            }
        }

        [Fact]
        public void QueriesAndSavesThroughNpgsql()
        {
            using (var db = new EfpContext())
            {
                // serial supplies the identity keys, varchar(50) matches MaxLength, and time holds
                // the nullable TimeSpan.
                db.Database.ExecuteSqlCommand("CREATE TABLE efp_customer" + Suffix + " (customer_id serial PRIMARY KEY, name varchar(50), created timestamp NOT NULL, balance numeric(12,2) NOT NULL, active bool NOT NULL, call_time time)");
                db.Database.ExecuteSqlCommand("CREATE TABLE efp_order" + Suffix + " (order_id serial PRIMARY KEY, customer_id int NOT NULL, amount int NOT NULL, note text)");
            }
            try
            {
                // ann is declared outside the using block so that its generated id can be used
                // later by Find; the padded name tests Trim and Length.
                var ann = new efp_customer { name = " Ann ", created = new DateTime(2020, 5, 1), balance = 10.5m, active = true, call_time = new TimeSpan(9, 30, 0) };
                using (var db = new EfpContext())
                {
                    var bob = new efp_customer { name = "Bob", created = new DateTime(2021, 6, 2), balance = 3m, active = false };
                    var cy = new efp_customer { name = "Cy_", created = new DateTime(2021, 7, 3), balance = 0m, active = true };
                    db.customers.AddRange(new[] { ann, bob, cy });
                    db.SaveChanges();
                    // Checks that the identity values were read back after the insert and are
                    // consecutive in AddRange order.
                    Assert.True(ann.customer_id > 0 && bob.customer_id == ann.customer_id + 1);
                    db.orders.Add(new efp_order { customer_id = ann.customer_id, amount = 5, note = "a" });
                    db.orders.Add(new efp_order { customer_id = ann.customer_id, amount = 7 });
                    db.orders.Add(new efp_order { customer_id = bob.customer_id, amount = 1, note = "b" });
                    db.SaveChanges();
                }
                using (var db = new EfpContext())
                {
                    // " Ann " sorts first and is skipped, which leaves Bob and Cy_, trimmed and
                    // lower-cased to "bob" and "cy_".
                    var names = db.customers.Where(c => c.balance >= 0m).OrderBy(c => c.name).Skip(1).Take(2).Select(c => c.name.Trim().ToLower()).ToList();
                    Assert.Equal(new[] { "bob", "cy_" }, names);
                    var ids = new List<int> { 1, 2, 3 };
                    Assert.Equal(1, db.customers.Count(c => c.name.StartsWith("Cy_") && c.name.Contains("y") && c.created.Year == 2021));
                    Assert.True(db.customers.Any(c => c.active && c.call_time != null));
                    // The % in the argument must match literally rather than as a LIKE wildcard;
                    // no name starts with "C%", so the count is 0.
                    Assert.Equal(0, db.customers.Count(c => c.name.StartsWith("C%")));
                    var joined = (from c in db.customers join o in db.orders on c.customer_id equals o.customer_id where o.note != null orderby o.amount select new { c.name, o.amount }).ToList();
                    // Only the orders with a note join here, "a" (5) and "b" (1), and they come
                    // back ordered by amount as 1 and 5.
                    Assert.Equal(new[] { 1, 5 }, joined.Select(j => j.amount));
                    var left = (from c in db.customers
                                join o in db.orders on c.customer_id equals o.customer_id into os
                                from o in os.DefaultIfEmpty()
                                select new { c.name, amount = o == null ? 0 : o.amount }).ToList();
                    // Ann has two orders, Bob has one, and Cy has none and gets one row with
                    // amount 0, giving 4 rows.
                    Assert.Equal(4, left.Count);
                    var groups = db.orders.GroupBy(o => o.customer_id).Select(g => new { g.Key, n = g.Count(), total = g.Sum(o => o.amount), top = g.Max(o => o.amount) }).OrderByDescending(g => g.total).ToList();
                    // Ann's group comes first, with 2 orders totalling 5 + 7 = 12.
                    Assert.Equal(2, groups[0].n);
                    Assert.Equal(12, groups[0].total);
                    var first = db.customers.Include(c => c.orders).OrderBy(c => c.customer_id).First();
                    Assert.Equal(2, first.orders.Count);
                    var cyName = "Cy_";
                    var cy = db.customers.Single(c => c.name == cyName);
                    // ids gives 3, and every customer has an id above 0, so both sides are 3.
                    Assert.Equal(ids.Count(i => i > 0), db.customers.Count(c => ids.Contains(c.customer_id) || c.customer_id > 0));
                    var trans = (from c in db.customers
                                 join o in db.orders on c.customer_id equals o.customer_id into g
                                 where g.Select(t => t.note.ToLower()).Contains("a") || g.Select(t => t.note.ToLower()).Contains("en")
                                 select new { c.name, trans = g }).ToList();
                    // Only Ann has a note lower-cased to "a", and "en" matches none, so the single
                    // row carries her 2 orders.
                    Assert.Equal(2, trans.Single().trans.Count());
                    var now = DateTime.Now;
                    // Only Bob passes: it ends in "b", starts with "B", and has "o" at zero-based
                    // index 1; his top order by amount is the one for 1.
                    var extra = db.customers.Where(c => c.created < now && DbFunctions.AddDays(c.created, 1) > c.created && c.name.EndsWith("b") && c.name.Substring(0, 1) == "B" && c.name.IndexOf("o") == 1)
                        .Select(c => new { c.name, id = c.customer_id.ToString() + "-" + c.name, last = c.orders.OrderByDescending(o => o.amount).FirstOrDefault(), all = c.orders.All(o => o.amount > 0) }).Distinct().ToList();
                    Assert.Equal("Bob", extra.Single().name);
                    Assert.Equal(1, extra.Single().last.amount);
                    // Union removes the duplicate balances, which leaves 0, 3 and 10.5.
                    Assert.Equal(new[] { 0m, 3m, 10.5m }, db.customers.Select(c => c.balance).Union(db.customers.Select(c => c.balance)).OrderBy(b => b).ToList());
                    // Sum 5 + 7 + 1 = 13 plus Min 1 gives 14.
                    Assert.Equal(14, db.orders.Sum(o => (int?)o.amount) + db.orders.Min(o => o.amount));
                    Assert.Equal(13m / 3, db.orders.Average(o => (decimal)o.amount), 5);
                    // The nullable cast lets Max over no rows return null instead of throwing.
                    Assert.Null(db.orders.Where(o => o.amount > 100).Max(o => (int?)o.amount));
                    // " Ann " has length 5, and Bob and Cy_ are the 2 names of length 3.
                    Assert.Equal(7, db.customers.Find(ann.customer_id).name.Length + db.customers.Where(c => c.name.Length == 3).Count());
                    cy.balance = 99.25m;
                    db.SaveChanges();
                    // Removes Bob's order, which leaves Ann's two orders.
                    db.orders.Remove(db.orders.First(o => o.amount == 1));
                    db.SaveChanges();
                    // Reads the saved balance straight from the table, with @p0 bound to "Cy_".
                    Assert.Equal(99.25m, db.Database.SqlQuery<decimal>("SELECT balance FROM efp_customer" + Suffix + " WHERE name = @p0", "Cy_").Single());
                    // Three customer rows and the two remaining orders, (a, 5) and (null, 7), make
                    // 5 distinct rows.
                    Assert.Equal(5, db.customers.Select(c => new { t = "A", c.name, n = 0, c.call_time }).Union(db.orders.Select(o => new { t = "B", name = o.note, n = o.amount, call_time = (TimeSpan?)null })).Count());
                    Assert.Equal(2, db.Database.SqlQuery<int>("SELECT count(*) FROM efp_order" + Suffix).Single());
                    // cyName.Substring(1) is "y_", so only Cy matches both tests.
                    Assert.Equal(1, db.customers.Count(c => c.name.Contains(cyName.Substring(1)) && c.name.StartsWith(cyName)));
                }
            }
            finally
            {
                using (var db = new EfpContext())
                {
                    db.Database.ExecuteSqlCommand("DROP TABLE IF EXISTS efp_order" + Suffix + ", efp_customer" + Suffix);
                }
            }
        }
    }
}
