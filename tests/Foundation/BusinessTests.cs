/*
 * Tests for document template loading, time-based prices, value equality and receipt stuffing.
 * They run against the temporary root from TempRoot, whose Context supplies the settings,
 * installation and resource paths. Template tests first write files under that root with the
 * inherited Write helper, then load them through DocumentManager. Price tests build a
 * PriceConfiguration and query PriceManager, freezing SystemTime only where the current time
 * matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.Common.BusinessObjects.PriceManagement;
using DaltaFen.Foundation.Common.BusinessObjects.SaleFormatters;
using DaltaFen.Foundation.Common.BusinessObjects.SaleStuffing;
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing;
using DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing.FiscalPrinter;
using DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing.Simple;
using Xunit;

namespace DaltaFen.Tests.Foundation
{
    /// <summary>
    /// Shares the xUnit collection with LoggingTests and SchedulerTests, so their tests run one at
    /// a time; the price test and SchedulerTests both set the static SystemTime clock.
    /// </summary>
    [Collection("Foundation")]
    public class BusinessTests : TempRoot
    {
        /// <summary>
        /// Takes the amount in kopecks, so Rub(1500) is 15.00 roubles, as the formatted sums in the
        /// stuffing test show.
        /// </summary>
        private static Money Rub(long kopecks)
        {
            return new Money(Money.CurrencyCodes.RUR, kopecks);
        }

        /// <summary>
        /// Every date falls in one fixed month, so Day(1) and Day(10) bound the single price
        /// interval and Day(11) lies just past it.
        /// </summary>
        private static DateTime Day(int day)
        {
            return new DateTime(2025, 3, day);
        }

        [Fact]
        public void Template_is_filled_with_personalization_and_the_callers_values_which_win()
        {
            // "Total" gets a personalization value here, but the caller passes "12.50" for it
            // below and the expected content shows the caller's value winning; ${Missing} has no
            // value anywhere and stays as written.
            new PersonalizationPropertiesManager(new FileSystem(), Context.ProductSettingsPath, Context.ProductInstallationPath).Save(new[]
            {
                new PersonalizationProperty("Shop", "Kiosk 7", "shop name"),
                new PersonalizationProperty("Total", "0.00", "placeholder"),
            });
            // Write returns the full path of the file it wrote, and the assertion below expects
            // DocumentPath to be exactly that file.
            string template = Write("resources/Svc/DocumentTemplates/Receipt.xml", "<r>${Shop} ${Total} ${Missing}</r>");

            var document = new DocumentManager(new FileSystem(), Context)
                .LoadSimpleDocument("Receipt", new Dictionary<string, string> { { "Total", "12.50" } });

            Assert.Equal("<r>Kiosk 7 12.50 ${Missing}</r>", document.Content);
            Assert.Equal(template, document.DocumentPath);
        }

        [Theory]
        [InlineData("bin/Sale.Receipt res/Sale.Check", "res/Sale.Check", true)]    // service resources before the exe folder
        [InlineData("res/Sale.Check res/Sale.Receipt", "res/Sale.Receipt", false)] // Receipt before Check
        [InlineData("", null, false)]
        public void Fiscal_template_is_searched_in_resources_then_exe_folder_receipt_before_check(string files, string expected, bool fiscal)
        {
            // Expands the shorthand, so "res/Sale.Check" becomes
            // resources/Svc/DocumentTemplates/Sale.Check.xml under the root. Each file's content
            // is its own shorthand name, which lets XmlText show which file was loaded.
            Func<string, string> path = x => In(x.Replace("res/", "resources/Svc/DocumentTemplates/").Replace("bin/", "bin/DocumentTemplates/") + ".xml");
            foreach (var file in files.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Write(path(file), file);
            }
            var manager = new DocumentManager(new FileSystem(), Context);
            Func<LoadedDocument<PrintableDocument>> load = () => manager.LoadFiscalPrinterDocument("Sale", new Dictionary<string, string>());

            // The empty row writes no files, so the load is expected to throw
            // DocumentTemplateNotFoundException.
            if (expected == null)
            {
                Assert.Throws<DocumentTemplateNotFoundException>(() => load());
                return;
            }
            LoadedDocument<PrintableDocument> document = load();
            Assert.Equal(path(expected), document.DocumentPath);
            Assert.Equal(expected, document.Content.XmlText);
            // The rows expect IsFiscal to be true when the Check template is loaded and false for
            // Receipt.
            Assert.Equal(fiscal, document.Content.IsFiscal);
        }

        [Fact]
        public void Price_comes_from_the_interval_holding_the_time_else_the_default()
        {
            // DeafaultValue is the price used when the time falls in no interval.
            var configuration = new PriceConfiguration { DeafaultValue = Rub(3000) };
            configuration.Intervals.Add(new PriceInterval { From = Day(1), To = Day(10), Price = Rub(2500) });
            var prices = new PriceManager(configuration);

            // Day 5 lies inside the day 1 to day 10 interval, so GetCurrentPrice should give
            // 25.00. The reset in finally returns the clock before any other test in the
            // collection runs.
            SystemTime.SetTime(Day(5));
            try
            {
                Assert.Equal(Rub(2500), prices.GetCurrentPrice());
            }
            finally
            {
                SystemTime.Reset();
            }
            // GetPriceOn takes its time as an argument, so no clock is needed; day 11 lies past
            // the interval and gets the default 30.00.
            Assert.Equal(Rub(3000), prices.GetPriceOn(Day(11)));
        }

        [Theory]
        [InlineData(1, true, false, 2500)]
        [InlineData(1, false, false, 3000)]
        [InlineData(10, false, true, 2500)]
        public void Interval_bounds_count_only_when_included(int day, bool lower, bool upper, long price)
        {
            var configuration = new PriceConfiguration { DeafaultValue = Rub(3000) };
            configuration.Intervals.Add(new PriceInterval { From = Day(1), To = Day(10), IncludeLowerBound = lower, IncludeUpperBound = upper, Price = Rub(2500) });

            // Day 1 with the lower bound included gives 25.00, and excluded falls back to 30.00;
            // day 10 with the upper bound included gives 25.00.
            Assert.Equal(Rub(price), new PriceManager(configuration).GetPriceOn(Day(day)));
        }

        [Theory]
        [InlineData(1, 10, false, 5, 15, false)]   // overlapping
        [InlineData(1, 10, true, 10, 15, true)]    // a shared bound included by both
        [InlineData(10, 1, false, 20, 25, false)]  // From after To
        public void Invalid_intervals_are_refused(int from1, int to1, bool upper1, int from2, int to2, bool lower2)
        {
            var configuration = new PriceConfiguration();
            configuration.Intervals.Add(new PriceInterval { From = Day(from1), To = Day(to1), IncludeUpperBound = upper1 });
            configuration.Intervals.Add(new PriceInterval { From = Day(from2), To = Day(to2), IncludeLowerBound = lower2 });

            // The constructor is expected to reject each row with ApplicationException. In the
            // first row, days 1–10 and 5–15 overlap. In the second, both intervals include their
            // shared day 10. In the third, the first interval runs from day 10 back to day 1.
            Assert.Throws<ApplicationException>(() => new PriceManager(configuration));
        }

        [Fact]
        public void Values_with_different_fields_differ_even_when_their_texts_share_a_string_hash()
        {
            // "643|47791" and "643|163527", "56831|Brisaro" and "62032|Brisaro" collide under Mono.
            Assert.NotEqual(Rub(47791), Rub(163527));
            Assert.NotEqual(new ServiceIdentifier("Brisaro", 56831), new ServiceIdentifier("Brisaro", 62032));
            Assert.NotEqual(new SessionIdentifier("Brisaro", 56831), new SessionIdentifier("Brisaro", 62032));
        }

        [Fact]
        public void Sale_stuffing_fills_receipt_placeholders()
        {
            // Both sales are formatted against one template, so each formatter has to fill the
            // same placeholders from its own data type.
            const string receipt = "<c>${SALE.CARDID.HEX}=${SALE.CARDID.DEC} ${SALE.CARDTYPE} ${SALE.SALESUM} +${SALE.INCREMENTSUM} =${SALE.BALANCE}</c>";
            var card = new Sale();
            card.SetStuffing(new CardSaleData { CardId = "0A1B", CardType = "Mifare", SaleSum = Rub(1500), IncrementSum = Rub(1000), Balance = Rub(4000) });
            // The charge data carries no SaleSum, and the expected "20.00" shows ${SALE.SALESUM}
            // coming from the sale's TotalSum of 2000 kopecks.
            var charge = new Sale { TotalSum = Rub(2000) };
            charge.SetStuffing(new MarshrutCardChargeData { CardId = "FF", CardType = "Ultralight", IncrementSum = Rub(500), Balance = Rub(700) });
            // Formatters are chosen by IsMatch on the sale's StuffingType, and Single needs
            // exactly one match per sale.
            IStuffingFormatter[] formatters = { new CardSaleStuffingFormatter(), new MarshrutCardChargeStuffingFormatter() };

            // The card id is hex and is also printed in decimal: 0A1B is 10×256+27 = 2587, and FF
            // below is 255.
            Assert.Equal("<c>0A1B=2587 Mifare 15.00 +10.00 =40.00</c>", formatters.Single(x => x.IsMatch(card.StuffingType)).Process(card, receipt));
            Assert.Equal("<c>FF=255 Ultralight 20.00 +5.00 =7.00</c>", formatters.Single(x => x.IsMatch(charge.StuffingType)).Process(charge, receipt));
        }
    }
}
