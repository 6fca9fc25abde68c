/*
 * Checks login and the grid page by driving the running site over HTTP through WebClientHelper and
 * reading the database with Sql.Scalar for comparison. Each test makes its own helper, so no
 * cookie session carries from one test to the next.
 */
using NUnit.Framework;

// The login page and DisplayGrid through HTTP against the running site (start.sh, db/load.sh).
namespace MaxBlox.Tests
{
    [TestFixture]
    public class SiteTests
    {
        [Test]
        public void Login_RightPasswordLandsOnTheGridOfTheFirstMenuEntry()
        {
            WebClientHelper web = new WebClientHelper();
            web.Login("admin", "admin");

            // Login follows redirects, so Url is the page finally reached after the post back, not
            // Login.aspx.
            StringAssert.EndsWith("/DisplayGrid.aspx?mn=2&pgs_id=ps_pageset", web.Url);
            StringAssert.Contains("Function Register", web.Html);
            StringAssert.DoesNotContain("admin", Sql.Scalar("select user_password from sy_usr where user_id = 'admin'"), "kept as a hash");
        }

        [Test]
        public void Login_WrongPasswordShowsAMessage()
        {
            WebClientHelper web = new WebClientHelper();
            web.Login("admin", "ADMIN");

            StringAssert.EndsWith("/Login.aspx", web.Url);
            StringAssert.Contains("Invalid user ID or password.", web.Html);
        }

        [Test]
        public void DisplayGrid_WithoutASessionGoesToTheLoginPage()
        {
            WebClientHelper web = new WebClientHelper();
            // No Login call came first, so the request carries no session cookie.
            web.Get("DisplayGrid.aspx?mn=2&pgs_id=ps_pageset");

            StringAssert.EndsWith("/Login.aspx", web.Url);
        }

        [Test]
        public void DisplayGrid_ListsThePageSetsRecordsWithTheirLinks()
        {
            WebClientHelper web = new WebClientHelper();
            web.Login("admin", "admin");
            // The key is read from the database at run time, so the expected links match whatever
            // key the load gave this record.
            string pk = Sql.Scalar("select af_row_id from sy_pgs where pageset_id = 'ps_function_register'");

            StringAssert.Contains("<td>Function Register</td>", web.Html);
            // The test matches raw HTML, so ampersands in hrefs appear as &amp;.
            StringAssert.Contains("href=\"PageWizard.aspx?pgs_id=ps_pageset&amp;mn=2&amp;PK=" + pk + "\">Edit</a>", web.Html);
            StringAssert.Contains("PK=" + pk + "&amp;CPY=0\">Copy</a>", web.Html);
            StringAssert.Contains("PK=" + pk + "&amp;VMODE=1\">View</a>", web.Html);
            StringAssert.Contains("href=\"PageWizard.aspx?pgs_id=ps_pageset&amp;mn=2\"", web.Html);
        }
    }
}
