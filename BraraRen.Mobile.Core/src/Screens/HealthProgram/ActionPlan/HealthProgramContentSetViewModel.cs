/*
 * Holds one content set of a health program for display and exposes its title, completion
 * percentage, content list and an expanded flag with change notifications. Whenever Set changes,
 * including its first value, Unpack assigns those values from it to the bindable properties.
 */
using System;
using System.Collections.Generic;
using BraraRen.DTO.HealthProgram;
using ReactiveUI;
using BraraRen.DTO.HealthProgram.HealthProgram;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.ActionPlan
{
    public record HealthProgramContentSetViewModel : ReactiveRecord
    {
        private string _title;
        private double _percentComplete;
        private bool _isExpanded;
        private List<ProgramContentWithCustomerStatus> _content;
        private ProgramContentSetWithCustomerStatus _set;

        public string Identifier => ((ProgramContentSet)Set).Identifier;
        
        public string Title
        {
            get => _title;
            set => this.RaiseAndSetIfChanged(ref _title, value);
        }
        
        public double PercentComplete
        {
            get => _percentComplete;
            set => this.RaiseAndSetIfChanged(ref _percentComplete, value);
        }
        
        public bool IsExpanded
        {
            get => _isExpanded;
            set => this.RaiseAndSetIfChanged(ref _isExpanded, value);
        }

        public List<ProgramContentWithCustomerStatus> Content
        {
            get => _content;
            set => this.RaiseAndSetIfChanged(ref _content, value);
        }
        
        public ProgramContentSetWithCustomerStatus Set
        {
            get => _set;
            set => this.RaiseAndSetIfChanged(ref _set, value);
        }

        public HealthProgramContentSetViewModel(ProgramContentSetWithCustomerStatus set)
        {
            // Assigns the field directly; WhenAnyValue emits the current Set on subscription, so
            // Unpack still runs once here and again after each later change of Set.
            _set = set;
            
            this.WhenAnyValue(x => x.Set)
                .Subscribe(Unpack);
        }

        /// <summary>
        /// Leaves IsExpanded untouched, so the expanded state survives a new Set; set must not be
        /// null because it is read directly.
        /// </summary>
        private void Unpack(ProgramContentSetWithCustomerStatus set)
        {
            Title = ((ProgramContentSet)set).Title;
            PercentComplete = set.PercentComplete;
            Content = set.Content;
        }
    }
}
