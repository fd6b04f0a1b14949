/*
 * Wraps a health program summary item in a reactive view model that exposes the item's fields as
 * separate bindable properties. The constructor sets Item and then subscribes to it with
 * WhenAnyValue, so the first item and any later replacement are copied into Headline, Title,
 * Subtitle, Thumbnail, CTA and Progress. Each copy raises change notifications for views bound to
 * these properties.
 */
using System;
using System.Text.Json;
using CustomerApi.Shared.Dashboard;
using BraraRen.DTO.HealthProgram.HealthProgram;
using Prism.AppModel;
using ReactiveUI;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.Home;

public record HealthProgramSummaryItemViewModel : ReactiveRecord
{
    private HealthProgramSummaryItem _item;
    private HealthProgramSummaryItemHeadline? _headline;
    private string _title;
    private string? _subtitle;
    private string? _thumbnail;
    private HealthProgramSummaryItemCTA? _cta;
    private HealthProgramProgressSummary? _progress;

    public HealthProgramSummaryItem Item
    {
        get => _item;
        set => this.RaiseAndSetIfChanged(ref _item, value);
    }

    public HealthProgramSummaryItemHeadline? Headline
    {
        get => _headline;
        set => this.RaiseAndSetIfChanged(ref _headline, value);
    }

    public string Title
    {
        get => _title;
        set => this.RaiseAndSetIfChanged(ref _title, value);
    }

    public string? Subtitle
    {
        get => _subtitle;
        set => this.RaiseAndSetIfChanged(ref _subtitle, value);
    }

    public string? Thumbnail
    {
        get => _thumbnail;
        set => this.RaiseAndSetIfChanged(ref _thumbnail, value);
    }

    public HealthProgramSummaryItemCTA? CTA
    {
        get => _cta;
        set => this.RaiseAndSetIfChanged(ref _cta, value);
    }

    public HealthProgramProgressSummary? Progress
    {
        get => _progress;
        set => this.RaiseAndSetIfChanged(ref _progress, value);
    }

    public HealthProgramSummaryItemViewModel(HealthProgramSummaryItem item)
    {
        // Item is assigned before subscribing, and WhenAnyValue emits the current value on
        // subscription, so the properties are filled before the constructor returns.
        Item = item;
        
        this.WhenAnyValue(x => x.Item).Subscribe(x =>
        {
            Headline = x.Headline;
            Title = x.Title;
            Subtitle = x.Subtitle;
            // The image URI is stored as Thumbnail, which the card binds to its Image source.
            Thumbnail = x.ImageUri;
            CTA = x.CTA;
            Progress = x.Progress;
        });
    }
}
