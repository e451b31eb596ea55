/*
 * Runs the screen's SEARCH and CANCEL events on the seed data and compares the grid, reduced to
 * PO/line pairs in page order, with expected lists. Covers combined criteria, blank criteria and
 * each end of the date range alone, caching under the page's key, and how query failures are
 * shown.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Ixlelin.UserPanel.Tests
{
    public class SearchTests : Site
    {
        private const string Session = "ZZLiveBlock=LB0001&ZZEventStatus=";

        private static string Lines(string page)
        {
            // A row "<tr><td>PO2601</td><td>2</td>" becomes "PO2601/2", and pairs are joined by
            // spaces in page order, so the expected strings also check row order.
            return string.Join(" ", Regex.Matches(page, "<tr><td>(\\w+)</td><td>(\\d+)</td>").Cast<Match>().Select(m => m.Groups[1].Value + "/" + m.Groups[2].Value));
        }

        [Fact]
        public void SearchesWithACriterionAndADateRangeAndCachesTheResult()
        {
            string page = Screen(Session + "SEARCH&Txt_PPODTLM_BUYER_CODE=B01&Txt_PPODTLM_PPO_REQ_DATE_FM=2026-01-20&Txt_PPODTLM_PPO_REQ_DATE_TO=2026-03-15");

            // PO2601/2 appears both here with FM=2026-01-20 and below with TO=2026-01-20, so its
            // date is 2026-01-20 and both range ends are inclusive.
            Assert.Equal("PO2601/2 PO2603/1", Lines(page));
            Assert.Contains("<thead><tr><th>PO No.</th><th>Line</th><th>Buyer</th>", page);
            Assert.Contains("name='Txt_PPODTLM_BUYER_CODE' id='Txt_PPODTLM_BUYER_CODE' value='B01'", page);
            Assert.Contains(">Export Xls</button>", page);
            // The key is read from the hidden field and looked up together with user U001, so the
            // cached row must be stored under the signed-in user.
            string key = Regex.Match(page, "name='Txt_LOGON_CACHE' id='Txt_LOGON_CACHE' value='(\\w+)'").Groups[1].Value;
            Assert.Contains("PO2603", Sql("SELECT CONTEXT FROM ZZCACHEM WHERE LOGON_CACHE = '" + key + "' AND LOGON_ID = 'U001'"));
        }

        [Theory]
        [InlineData("&Txt_PPODTLM_VEN_CODE=", "PO2601/1 PO2601/2 PO2602/1 PO2602/2 PO2603/1 PO2603/2")]
        [InlineData("&Txt_PPODTLM_PPO_REQ_DATE_FM=2026-02-28", "PO2602/2 PO2603/1 PO2603/2")]
        [InlineData("&Txt_PPODTLM_PPO_REQ_DATE_TO=2026-01-20", "PO2601/1 PO2601/2")]
        public void AnEmptyCriterionNarrowsNothingAndEachEndOfTheRangeBoundsAlone(string criteria, string lines)
        {
            // A blank vendor value returns all six seeded lines, so an empty criterion adds no
            // condition.
            Assert.Equal(lines, Lines(Screen(Session + "SEARCH" + criteria)));
        }

        [Fact]
        public void CancelEmptiesTheGridAndCarriesTheViewStatus()
        {
            string page = Screen(Session + "CANCEL&Txt_PPODTLM_BUYER_CODE=B01");

            Assert.Contains("<table class=grid id='QID22007A'></table>", page);
            Assert.Contains("<input type=hidden name='ZZVIEW_STATUS_CODE' value='CANCEL'>", page);
        }

        [Fact]
        public void ShowsTheMessageOfALogisticExceptionAndOnlyTracesOthers()
        {
            // Invalid SQL in the query definition makes the search fail with no message shown, and
            // the page still renders the empty grid.
            Sql("UPDATE ZZREFXM SET USQL_CODE = 'SELECT NOTHING FROM NOWHERE'");
            string page = Screen(Session + "SEARCH");
            Assert.DoesNotContain("<div class=message>", page);
            Assert.Contains("<table class=grid id='QID22007A'></table>", page);

            // With the definition row deleted, the failure is shown with its message text.
            Sql("DELETE FROM ZZREFXM");
            Assert.Contains("<div class=message>The query definition QDD22007A is missing from ZZREFXM.</div>", Screen(Session + "SEARCH"));
        }
    }
}
