using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using Npgsql;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;
using Xunit;

namespace SELMELIN.Data.Tests
{
    /// <summary>
    /// Jobs whose entry classes came into the build late, called as the web site calls them.
    /// </summary>
    public class JobsTests
    {
        private static readonly Random rnd = new Random();
        private static readonly string Db = ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString;
        private static int NewId() { lock (rnd) return rnd.Next(100000, int.MaxValue); }

        // J03: a live plan on sale today is offered with its users per licence type; a plan not live is not.
        [Fact]
        public void SubscriptionManager_OffersLivePlansWithTheirUsers()
        {
            string code = "T2" + NewId();
            int liveID, hiddenID;
            using (var db = new ApplicationDbContext())
            {
                var live = new sys_subscription { code = code, description = "Plan " + code, datefrom = DateTime.Now.AddDays(-1), dateto = DateTime.Now.AddDays(30), active = 1, live = 1, months = 12, original_price = 120, price = 99 };
                var hidden = new sys_subscription { code = code + "h", description = "Hidden", datefrom = DateTime.Now.AddDays(-1), active = 1, live = 0, months = 1, original_price = 10, price = 9 };
                db.sys_subscription.Add(live);
                db.sys_subscription.Add(hidden);
                db.SaveChanges();
                liveID = live.id;
                hiddenID = hidden.id;
                db.sys_subscription_detail.Add(new sys_subscription_detail { subscription_id = liveID, license_type_id = 1, users = 5, active = true });
                db.sys_subscription_detail.Add(new sys_subscription_detail { subscription_id = liveID, license_type_id = 2, users = 20, active = true });
                db.sys_subscription_detail.Add(new sys_subscription_detail { subscription_id = liveID, license_type_id = 3, users = 50, active = true });
                db.SaveChanges();
            }

            var offered = new SubscriptionManager(new ApplicationDbContext()).GetAllSubscriptions();

            var plan = Assert.Single(offered, s => s.id == liveID);
            Assert.Equal(code, plan.code);
            Assert.Equal(12, plan.months);
            Assert.Equal(99f, plan.price);
            Assert.Equal(5, plan.power_users);
            Assert.Equal(20, plan.simple_users);
            Assert.Equal(50, plan.viewers);
            Assert.DoesNotContain(offered, s => s.id == hiddenID);
        }
    }
}
