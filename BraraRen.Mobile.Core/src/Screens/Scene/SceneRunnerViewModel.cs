/*
 * Presents scene items one at a time through CurrentItem and waits for each one to answer. Answers
 * are recorded in Responses by Identifier, Progress is updated, and the run ends by presenting the
 * item from GetCompletedSceneItem. AheadOfTime walks Items by index and handles Back by moving
 * that index. JustInTime pulls items from GetNextItem until it returns null and handles Back with
 * a stack of answered items. Both modes wrap each item's SetResponse so that a call completes a
 * TaskCompletionSource the loop is awaiting, and subclasses join in through the virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;
using BraraRen.Mobile.Core.Screens.Scene.Items.Freetext;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using Prism.Navigation;
using ReactiveUI;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.Scene;

public class SceneRunnerViewModel : ViewModelBase
{
    public List<SceneItemBase> Items { get; set; }

    /// <summary>
    /// When true, OnAllItemsCompleted runs before the completed item is presented; when false it
    /// runs after ItemDidPresent.
    /// </summary>
    public virtual bool OnCompletedBeforeFinalFrame => true;

    /// <summary>
    /// The wrapper installed on the presented item, so outside code can answer it; it is replaced
    /// whenever a failed validation rewraps the item.
    /// </summary>
    public Func<object, Task> CurrentSetResponse { get; set; }
    public SceneRunnerMode Mode { get; set; }

    SceneItemBase _currentItem;

    public SceneItemBase CurrentItem
    {
        get => _currentItem;
        set => this.RaiseAndSetIfChanged(ref _currentItem, value);
    }

    double _progress;

    public double Progress
    {
        get => _progress;
        set => this.RaiseAndSetIfChanged(ref _progress, value);
    }

    bool _busy;

    public bool Busy
    {
        get => _busy;
        set => this.RaiseAndSetIfChanged(ref _busy, value);
    }

    bool _completed;

    public bool Completed
    {
        get => _completed;
        set => this.RaiseAndSetIfChanged(ref _completed, value);
    }

    /// <summary>
    /// Only JustInTime reads this: when it is set, Back calls OnCustomBack and moves on to the next
    /// item instead of popping the stack.
    /// </summary>
    public bool CustomBackImplementation { get; set; }

    protected virtual async Task OnCustomBack()
    {
    }

    protected virtual async Task OnSkip()
    {
    }

    /// <summary>
    /// A repeated answer for the same Identifier overwrites the earlier one, items without an
    /// Identifier are not stored, and going back removes nothing.
    /// </summary>
    public Dictionary<string, Object> Responses { get; set; } = new();

    Stack<SceneItemBase> _itemStack = new();

    public SceneRunnerViewModel(Lazy<ILogger> loggerFactory,
        Lazy<INavigationService> navigationServiceFactory) : base(loggerFactory, navigationServiceFactory)
    {
    }

    public override async Task InitializeAsync(INavigationParameters parameters)
    {
        await base.InitializeAsync(parameters);

        // Calls GetSceneItems ten times, blocking on each result, and flattens the lists; the base
        // version yields ten FreeTextItems.
        Items = Enumerable.Range(0, 10).SelectMany(x => GetSceneItems().Result).ToList();
    }

    int i = 0;

    public virtual async Task<List<SceneItemBase>> GetSceneItems()
    {
        return new List<SceneItemBase>()
        {
            new FreeTextItem()
            {
                // Initializers run in order: i is read for CanGoBack, then incremented in
                // HeadingTitle, and Subtitle sees the new value. With i = 0, CanGoBack is false,
                // the heading is "hello 0", and the Subtitle is the digits 0 to 19 joined. With i
                // = 3, CanGoBack is false because 3 % 3 == 0, and the Subtitle is empty.
                CanGoBack = i != 0 && i % 3 != 0,
                HeadingTitle = string.Format("hello {0}", i++),
                Subtitle = i % 2 != 0 ? string.Join("", Enumerable.Range(0, 20).Select(x => $"{x}")) : ""
            }
        };
    }

    public async Task Run()
    {
        if (Mode == SceneRunnerMode.AheadOfTime)
        {
            await RunAheadOfTime();
        }
        else
        {
            await RunJustInTime();
        }
    }

    async Task RunJustInTime()
    {
        bool done = false;

        while (!done)
        {
            SceneItemBase item;

            while (true)
            {
                var nextItem = await GetNextItem();

                if (nextItem != null)
                {
                    item = nextItem;
                }
                else
                {
                    done = true;
                    break;
                }

                item = nextItem;

                // Presents item and waits for its answer; it loops again only when Back pops an
                // earlier item to present in its place.
                while (true)
                {
                    TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();

                    // The wrapper forwards every value except Back and Skip to the item's own
                    // handler, then completes tcs. A popped item gets its already wrapped handler
                    // wrapped again, and the older wrapper's TrySetResult on its finished task
                    // does nothing.
                    var existingSetResponse = item.SetResponse;

                    item.SetResponse = async x =>
                    {
                        if (existingSetResponse != null && (x is not SceneRunnerDirectionInput || (SceneRunnerDirectionInput)x != SceneRunnerDirectionInput.Back))
                        {
                            if (x is not SceneRunnerDirectionInput || (SceneRunnerDirectionInput)x != SceneRunnerDirectionInput.Skip)
                            {
                                await existingSetResponse(x);
                            }
                        }
                            
                        tcs.TrySetResult(x);
                    };

                    CurrentSetResponse = item.SetResponse;

                    // ItemWillPresent sees the item before CurrentItem changes and ItemDidPresent
                    // sees it after.
                    await ItemWillPresent(item);

                    CurrentItem = item;

                    await ItemDidPresent(item);

                    object result;

                    while (true)
                    {
                        // Items with their own response task are answered by that task, not
                        // through SetResponse; a run activity, for example, returns once its work
                        // and its minimum wait both finish.
                        if (item is IHaveCustomResponseTask customResponseTask)
                        {
                            result = await customResponseTask.CustomResponseTask();
                        }
                        else
                        {
                            result = await tcs.Task;
                        }

                        // Validation runs on answers; Back and Skip pass straight through.
                        if (result is SceneRunnerDirectionInput || CurrentItem.Validate == null || await CurrentItem.Validate())
                        {
                            break;
                        }

                        // A failed validation leaves tcs completed, so a fresh source and wrapper
                        // are installed before waiting for a new answer.
                        tcs = new TaskCompletionSource<object>();

                        item.SetResponse = async x =>
                        {
                            if (existingSetResponse != null && (x is not SceneRunnerDirectionInput || (SceneRunnerDirectionInput)x != SceneRunnerDirectionInput.Back))
                            {
                                if (x is not SceneRunnerDirectionInput || (SceneRunnerDirectionInput)x != SceneRunnerDirectionInput.Skip)
                                {
                                    await existingSetResponse(x);
                                }
                            }

                            tcs.TrySetResult(x);
                        };

                        CurrentSetResponse = item.SetResponse;
                    }

                    if (result is SceneRunnerDirectionInput && (SceneRunnerDirectionInput)result == SceneRunnerDirectionInput.Back)
                    {
                        if (CustomBackImplementation)
                        {
                            await OnCustomBack();

                            break;
                        }
                        
                        // With an empty stack, the current item is dropped without a stored
                        // response and the next item is requested.
                        if (!_itemStack.Any())
                        {
                            Logger.Warning("Attempt to go back but nothing in the stack");
                            break;
                        }
                        else
                        {
                            // Its earlier answer stays in Responses until it is answered again.
                            item = _itemStack.Pop();

                            continue;
                        }
                    }

                    if (result is SceneRunnerDirectionInput && (SceneRunnerDirectionInput)result == SceneRunnerDirectionInput.Skip)
                    {
                        // A skipped item stores no response, leaves Progress unchanged and is not
                        // pushed.
                        await OnSkip();

                        break;
                    }

                    if (item.Identifier != null)
                    {
                        Responses[item.Identifier] = result;
                    }

                    await OnItemResponse(item, result);

                    // With CurrentItem at index 4 of 10 items, Progress is 0.5; an item missing
                    // from Items gives IndexOf -1 and so 0.
                    Progress = (double)(Items.IndexOf(CurrentItem) + 1) / Items.Count;

                    Logger.Information("Response was: {@Response}", result);

                    // Items that opt out, such as run activities, are never returned to by Back.
                    if (item.IncludeInBackStack)
                    {
                        _itemStack.Push(item);
                    }

                    break;
                }
            }
        }

        Progress = 1;

        // The base version returns null, so without an override CurrentItem ends as null.
        var completed = await GetCompletedSceneItem();

        if (OnCompletedBeforeFinalFrame)
        {
            await OnAllItemsCompleted();

            await ItemWillPresent(completed);

            CurrentItem = completed;

            await ItemDidPresent(completed);
        }
        else
        {
            await ItemWillPresent(completed);

            CurrentItem = completed;

            await ItemDidPresent(completed);

            await OnAllItemsCompleted();
        }
    }

    /// <summary>
    /// Returning null ends JustInTime, so with this base version the run goes straight to
    /// completion.
    /// </summary>
    public virtual async Task<SceneItemBase?> GetNextItem()
    {
        return null;
    }

    async Task RunAheadOfTime()
    {
        int index = 0;

        while (index < Items.Count)
        {
            var item = Items[index];

            // Checked on every visit. Back already steps over items whose condition fails, so
            // this only moves forward past them.
            if (item.Condition != null && !await item.Condition())
            {
                Logger.Warning("Skipping item {Item} because condition was not met", item.Identifier);

                index++;

                continue;
            }

            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();

            var existingSetResponse = item.SetResponse;

            // Unlike JustInTime, no direction input of any kind reaches the item's own handler
            // here.
            item.SetResponse = async x =>
            {
                if (existingSetResponse != null && x is not SceneRunnerDirectionInput)
                {
                    await existingSetResponse(x);
                }

                tcs.TrySetResult(x);
            };

            CurrentSetResponse = item.SetResponse;

            await ItemWillPresent(item);

            CurrentItem = item;

            // Before an answer, Progress counts only the items already passed: index 2 of 10 shows
            // 0.2, and the update after the answer makes it 0.3.
            Progress = (double)index / Items.Count;

            await ItemDidPresent(item);

            object result;

            while (true)
            {
                if (item is IHaveCustomResponseTask customResponseTask)
                {
                    result = await customResponseTask.CustomResponseTask();
                }
                else
                {
                    result = await tcs.Task;
                }

                if (result is SceneRunnerDirectionInput || CurrentItem.Validate == null || await CurrentItem.Validate())
                {
                    break;
                }

                // need to get a new task because we've already finished completing this
                TaskCompletionSource<object> tcs2 = new TaskCompletionSource<object>();
                // The next pass of the loop awaits this new source, which the new wrapper
                // completes.
                tcs = tcs2;

                item.SetResponse = async x =>
                {
                    if (existingSetResponse != null && x is not SceneRunnerDirectionInput)
                    {
                        await existingSetResponse(x);
                    }

                    tcs2.TrySetResult(x);
                };

                CurrentSetResponse = item.SetResponse;
            }

            if (result is SceneRunnerDirectionInput && ((SceneRunnerDirectionInput)result) == SceneRunnerDirectionInput.Back)
            {
                // Steps back over items with IncludeInBackStack false or a condition that is not
                // met. Going below 0 dismisses the screen and returns without showing the
                // completed item.
                do
                {
                    // For example, Back from index 3, with item 2 not in the back stack and item 1
                    // eligible, lands on 1; Back from index 0 dismisses.
                    if (--index < 0)
                    {
                        await HandleDismiss();

                        return;
                    }
                } while (!Items[index].IncludeInBackStack || (Items[index].Condition != null && !await Items[index].Condition()));

                // Re-presents Items[index], rechecking its condition and wrapping its handler
                // again.
                continue;
            }

            if (item.Identifier != null)
            {
                Responses[item.Identifier] = result;
            }

            await OnItemResponse(item, result);

            Progress = (double)(Items.IndexOf(CurrentItem) + 1) / Items.Count;

            Logger.Information("Response was: {@Response}", result);

            index++;
        }

        Progress = 1;

        var completed = await GetCompletedSceneItem();

        if (OnCompletedBeforeFinalFrame)
        {
            await OnAllItemsCompleted();

            await ItemWillPresent(completed);

            CurrentItem = completed;

            await ItemDidPresent(completed);
        }
        else
        {
            await ItemWillPresent(completed);

            CurrentItem = completed;

            await ItemDidPresent(completed);

            await OnAllItemsCompleted();
        }
    }

    public virtual async Task<SceneItemBase> GetCompletedSceneItem()
    {
        return null;
    }

    public virtual async Task ItemWillPresent(SceneItemBase item)
    {
    }

    public virtual async Task ItemDidPresent(SceneItemBase item)
    {
    }

    /// <summary>
    /// Runs after the answer is stored in Responses and before Progress is updated.
    /// </summary>
    public virtual async Task OnItemResponse(SceneItemBase item, object response)
    {
    }

    /// <summary>
    /// Overrides that skip the base call leave Completed false.
    /// </summary>
    public virtual async Task OnAllItemsCompleted()
    {
        Completed = true;
    }

    /// <summary>
    /// Reached when Back moves before the first AheadOfTime item; delegates to the base view
    /// model's GoBackImpl.
    /// </summary>
    async Task HandleDismiss()
    {
        await GoBackImpl();
    }
}
