/*
 * Maps view-model types to the view types that display them, using a dictionary the caller
 * supplies; registrations change that same dictionary.
 */
using ReactiveUI;
using System;
using System.Collections.Generic;

namespace BraraRen.Mobile.Core.Services.Core.VmToView
{
    public interface IVmToViewProvider
    {
        Type ViewTypeForViewModel(Type viewModelType);

        Type ViewTypeForViewModel<TViewModel>() => ViewTypeForViewModel(typeof(TViewModel));

        void RegisterViewForViewModel(Type viewType, Type viewModel);
    }

    public class VmToViewProvider : IVmToViewProvider
    {
        private readonly Dictionary<Type, Type> _typeMap;
        
        public VmToViewProvider(Dictionary<Type, Type> typeMap)
        {
            _typeMap = typeMap;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a view-model type that was never registered, rather than
        /// returning null.
        /// </summary>
        public Type ViewTypeForViewModel(Type viewModelType) => _typeMap[viewModelType];

        public void RegisterViewForViewModel(Type viewType, Type viewModel)
        {
            // Registering the same view model again replaces its earlier view type instead of
            // throwing.
            _typeMap[viewModel] = viewType;
        }
    }
}
