/*
 * Adds persisted, clearable Branch events and a live event stream to the Branch SDK session
 * interface.
 */
namespace BraraRen.Mobile.Core.Services.Branch;

using System.Collections.Generic;
using System.Threading.Tasks;
using BranchXamarinSDK;

public interface IBranchService : IBranchBUOSessionInterface
{
    Task<List<BranchEvent>> GetPersistedUpdates();

    Task ClearPersistedUpdates();

    System.IObservable<BranchEvent> Events { get; }
}
