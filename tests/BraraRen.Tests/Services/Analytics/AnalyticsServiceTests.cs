/*
 * Checks that AnalyticsService forwards an anonymous object's properties to its providers, using
 * one fake provider supplied through a lazy list and a logger that discards output.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using BraraRen.Mobile.Core.Services.Core.Analytics;
using BraraRen.Mobile.Core.Services.Core.Analytics.Extensions;
using BraraRen.Mobile.Core.Services.Core.Analytics.Providers;
using Serilog;

namespace BraraRen.Tests.Services.Analytics;

public class AnalyticsServiceTests
{
    [Fact]
    public void Identify_hands_the_properties_to_each_provider()
    {
        var provider = Fake<IAnalyticsProvider>.Create();
        IAnalyticsService service = new AnalyticsService(new Lazy<ILogger>(() => Serilog.Core.Logger.None),
            new Lazy<IEnumerable<IAnalyticsProvider>>(() => new[] { provider.Object }));

        service.Identify(new { Name = "Alex" });

        // Assert.Single fails unless Identify reached the provider exactly once; its first
        // argument is cast to a dictionary keyed by property name.
        var properties = (ImmutableDictionary<string, object>)Assert.Single(provider.CallsTo(nameof(IAnalyticsProvider.Identify)))[0]!;
        Assert.Equal("Alex", properties["Name"]);
    }
}
