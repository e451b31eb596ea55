/*
 * Checks the screen with no event: the title, the toolbar order, the search fields in configured
 * order with their input types and column spans, a select built from option rows, the hidden cache
 * key and the empty grid. Refusal tests vary the session block and the client address and expect a
 * message with no form and no cached search.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Ixlelin.UserPanel.Tests
{
    public class ScreenTests : Site
    {
        [Fact]
        public void OpensWithTitleToolbarSearchFormAndEmptyGrid()
        {
            // Rows in ZUPRGDTM, ZZOPTIONM and ZZCAPTM add a status field at ordinal 95, its two
            // choices and its English label, so the form renders it after the seeded fields as a
            // select.
            Sql("INSERT INTO ZUPRGDTM (UID_CODE, ORDINAL, ACTIVE_BIT, TABLE_NAME, COLUMN_NAME, OPT_CODE, NEW_LINE, LABEL_ID) VALUES ('UID22007A', 95, 1, 'PPODTLM', 'PPO_STATUS', 'PPO_STATUS', 1, 'lbl_PPO_STATUS');"
                + "INSERT INTO ZZOPTIONM VALUES ('PPO_STATUS', 'O', 'en', 'Open', 1), ('PPO_STATUS', 'C', 'en', 'Closed', 2);"
                + "INSERT INTO ZZCAPTM VALUES ('UID22007A', 'lbl_PPO_STATUS', 'en', 'Status');");
            string page = Screen("ZZLiveBlock=LB0001");

            Assert.Contains("<h2>Purchase Order Line Query</h2>", page);
            // Assert.Matches uses default regex options, so '.' does not cross line breaks. These
            // buttons must therefore be rendered on one line in this order.
            Assert.Matches(">Search</button>.*>Cancel</button>.*>Preview</button>", page);
            string[] order = { "Txt_PPODTLM_PPO_NO", "Txt_PPODTLM_SERIAL_NO", "Txt_PPODTLM_BUYER_CODE", "Txt_PPODTLM_VEN_CODE", "Txt_PARTBLM_CAT_CODE",
                "Txt_PPODTLM_ITEM_NO", "Txt_PPODTLM_PPO_REQ_DATE_FM", "Txt_PPODTLM_PPO_REQ_DATE_TO", "Txt_PPODTLM_CTR_CODE", "Txt_PPODTLM_ACCEPT_BIT", "Txt_PPODTLM_PPO_STATUS" };
            // Joining the names with ".*" checks only their relative order, not that they are
            // adjacent.
            Assert.Matches(string.Join(".*", order), page);
            Assert.Contains("PO No.</label></th><td colspan=4><input type=text name='Txt_PPODTLM_PPO_NO'", page);
            Assert.Contains("id='Txt_PPODTLM_PPO_NO_Brw'", page);
            Assert.Contains("Line</label></th><td colspan=2><input type=number name='Txt_PPODTLM_SERIAL_NO'", page);
            // Both date inputs share one Required Date label in the neighbouring cell, and [^<]*
            // skips their other attributes.
            Assert.Matches("<input type=date name='Txt_PPODTLM_PPO_REQ_DATE_FM'[^<]*></td><th>[^<]*<label[^>]*>Required Date</label></th><td colspan=2><input type=date name='Txt_PPODTLM_PPO_REQ_DATE_TO'", page);
            Assert.Contains("Accepted</label></th><td colspan=2><input type=checkbox name='Txt_PPODTLM_ACCEPT_BIT'", page);
            Assert.Contains("Status</label></th><td colspan=4><select name='Txt_PPODTLM_PPO_STATUS' id='Txt_PPODTLM_PPO_STATUS'><option value='O'>Open</option><option value='C'>Closed</option></select>", page);
            Assert.Contains("<input type=hidden name='Txt_LOGON_CACHE'", page);
            Assert.Contains("<table class=grid id='QID22007A'></table>", page);

            // A mobile user agent, passed through the request's header override in Site, drops the
            // Preview button.
            Assert.DoesNotContain(">Preview</button>", Screen("ZZLiveBlock=LB0001", agent: "Mozilla/5.0 (iPhone) Mobile"));
        }

        [Theory]
        [InlineData("ZZLiveBlock=LB9999", "127.0.0.1", "Your session has timed out. Please sign in again.")]
        [InlineData("ZZLiveBlock=LB0001", "10.0.0.9", "This session was signed in from another address.")]
        public void RefusesWithoutAValidSessionAndRunsNoEvent(string query, string address, string message)
        {
            // SEARCH is appended so the test can show that the refusal comes before any event
            // runs.
            string page = Screen(query + "&ZZEventStatus=SEARCH", address);

            Assert.Contains("<div class=message>" + message + "</div>", page);
            Assert.DoesNotContain("<table class=form>", page);
            // A search stores its result in ZZCACHEM, so a zero count shows the event never ran.
            Assert.Equal("0", Sql("SELECT COUNT(*) FROM ZZCACHEM"));
        }

        [Fact]
        public void RefusesWithoutTheAccessRight()
        {
            // LB0002 gets the access-right message rather than the timeout message, so it is a
            // recognised session that lacks the right to this screen.
            string page = Screen("ZZLiveBlock=LB0002");

            Assert.Contains("<div class=message>You have no access right to this screen.</div>", page);
            Assert.DoesNotContain("<table class=form>", page);
        }
    }
}
