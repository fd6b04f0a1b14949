/*
 * Picks the header cell for each group of a grouped script list. Items that are not a collection
 * of PrescriptionSubject groups, or have no entries, get a zero-height blank cell, so the section
 * shows no header. Every other group gets a 60-unit cell holding a ScriptListHeaderView bound to
 * the group's Key. Both templates are built once in the constructor and reused on every call.
 * HeaderTappedCommand passes a tapped subject on to the view model's SectionHeaderTappedCommand.
 */
using System;
using System.Reactive;
using CustomerApi.Shared.DTO.Prescriptions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views;

public class ScriptListHeaderDataTemplateSelector : DataTemplateSelector
{
    private readonly DataTemplate _selfTemplate;
    private readonly DataTemplate _blankTemplate;
    private readonly DataTemplate _defaultTemplate;
    
    public ScriptListViewModel ViewModel { get; set; }
    public ReactiveCommand<PrescriptionSubject, Unit> HeaderTappedCommand { get; set; }
    /// <summary>
    /// Bar height handed to each ScriptListHeaderView.
    /// </summary>
    private const int BarHeight = 24;
    private const int BottomPadding = 18;

    public ScriptListHeaderDataTemplateSelector(
        ScriptListViewModel viewModel,
        ScriptListHeaderConfiguration config
    )
    {
        ViewModel = viewModel;
        HeaderTappedCommand = ReactiveCommand.Create<PrescriptionSubject>((key) =>
        {
            // A ReactiveUI Execute call returns a cold observable, so the command only runs once
            // Subscribe is called.
            viewModel.SectionHeaderTappedCommand.Execute(key).Subscribe();
        });
        
        _blankTemplate = new DataTemplate(() =>
        {
            ViewCell viewCell = new ViewCell
            {
                View = new BoxView
                {
                    BackgroundColor = Color.White,
                    HeightRequest = 0
                }
            };
            
            return viewCell;
        });
        
        _defaultTemplate = new DataTemplate(() =>
        {
            ViewCell viewCell = new ViewCell
            {
                Height = 60,
                View = new StackLayout
                {
                    Spacing = 0,
                    Children =
                    {
                        new ScriptListHeaderView(viewModel, config, BarHeight).Bind(BindableObject.BindingContextProperty, "Key")
                    }
                }
            };
                
            return viewCell;
        });
        
        _selfTemplate = _defaultTemplate;
    }
    
    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        // The `as` cast gives null for any item of another type, which sends it to the blank
        // template.
        IGroupedCollection<PrescriptionSubject> cast = item as IGroupedCollection<PrescriptionSubject>;

        if (cast == null) return _blankTemplate;
        if (cast != null && cast.Count == 0) return _blankTemplate;

        return _defaultTemplate;
    }
}
