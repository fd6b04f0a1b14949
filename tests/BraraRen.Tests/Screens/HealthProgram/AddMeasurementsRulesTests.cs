/*
 * Checks that the add-measurements screen sends a weight only when the typed text parses to a
 * value from 10 to 350 inclusive. Each case sets the culture and inline synchronization contexts,
 * builds the view model with a recording health service, and initialises it with a weight and a
 * waist definition. It then types into the weight row only, runs submit, and reads the
 * AddMeasurements request, if any, from the fake's call log.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.DTO.HealthProgram.Measurement;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.HealthProgram.AddMeasurements;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.HealthProgram;
using Prism.Navigation;
using Serilog;

namespace BraraRen.Tests.Screens.HealthProgram;

public class AddMeasurementsRulesTests
{
    /// <summary>Runs posted work at once, so the models' validation results land before the asserts.</summary>
    private sealed class InlineContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object? state) => d(state);
    }

    [Theory]
    [InlineData("80", true)]
    [InlineData("10", true)]
    [InlineData("350", true)]
    [InlineData("9.5", false)]
    [InlineData("351", false)]
    [InlineData("eighty", false)]
    public async Task A_weight_is_only_sent_between_10_and_350_kg(string typed, bool sent)
    {
        // Invariant culture makes "9.5" parse with a dot, both in the view model and in the
        // expected value computed below.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The page's main-thread context and this thread's context both get the inline context, so
        // work posted to either one runs on the spot.
        BasePage.MainThread = new InlineContext();
        SynchronizationContext.SetSynchronizationContext(new InlineContext());
        var health = Fake<IHealthProgramService>.Create();
        var vm = new AddMeasurementsViewModel(
            new Lazy<ILogger>(() => Serilog.Core.Logger.None),
            new Lazy<INavigationService>(() => Fake<IPlatformNavigationService>.Create().Object),
            new Lazy<IMobileDialogService>(() => Fake<IMobileDialogService>.Create().Object),
            new Lazy<IHealthProgramService>(() => health.Object));
        await vm.InitializeAsync(new NavigationParameters
        {
            { "MeasurementDefinitions", new List<ProgramMeasurementDefinition> { new() { MeasurementKind = "weight" }, new() { MeasurementKind = "waist" } } }
        });

        vm.Measurements.Single(x => x.MeasurementKind == "weight").StringValue = typed;
        await vm.SubmitCommand.Execute().ToTask();

        // SingleOrDefault gives null when submit made no call and fails the test on a second call;
        // the request is the call's first argument.
        var request = health.CallsTo(nameof(IHealthProgramService.AddMeasurements)).SingleOrDefault()?[0] as AddCustomerMeasurementsRequest;
        Assert.Equal(sent, request is not null);
        if (sent)
        {
            // The untouched waist row is expected to be left out, so exactly one measurement is
            // sent; for example "80" must arrive as ("weight", 80.0).
            var weight = Assert.Single(request!.Measurements);
            Assert.Equal(("weight", double.Parse(typed, CultureInfo.InvariantCulture)), (weight.MeasurementKind, (double)weight.Value));
        }
    }
}
