/*
 * Reuses the "what's new" feature-set pipeline of its base class to show a fixed five-slide guide
 * built in code. GetFromCache always yields null. Fetch builds the slide set in memory, then
 * clears and preloads each slide image through FFImageLoading before returning the set. Image
 * errors are logged per slide and never stop the set from being returned.
 */
using BraraRen.Mobile.Core.Screens.WhatsNew;
using BraraRen.DTO.NewFeatures;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.User;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList.Dialogs.HowToConnect;

/// <summary>
/// Supplies the fixed five-step guide through the feature-set pipeline instead of fetching it.
/// </summary>
public class HowToConnectMySLDialogViewModel : WhatsNewViewModel
{
    /// <summary>
    /// Passes all four lazy dependencies unchanged to the base class; the only work here is setting
    /// the title.
    /// </summary>
    public HowToConnectMySLDialogViewModel(
        Lazy<ILogger> loggerFactory,
        Lazy<INavigationService> navigationServiceFactory,
        Lazy<IMobileDialogService> mobileDialogServiceFactory,
        Lazy<IUserService> userServiceFactory)
        : base(loggerFactory, navigationServiceFactory, mobileDialogServiceFactory, userServiceFactory)
    {
        // Same text as the Title of the set that Fetch builds.
        Title = "How to connect to MySL";
    }

    /// <summary>
    /// Returning null means there is never a cached set, so Fetch always builds the guide again.
    /// </summary>
    protected override async Task<NewFeatureSetDTO?> GetFromCache()
    {
        return null;
    }

    /// <summary>
    /// Builds the set in memory; the only network work here is the image invalidation and preload
    /// loop.
    /// </summary>
    protected override async Task<NewFeatureSetDTO?> Fetch(CancellationToken ct)
    {
        // Every slide image is this base plus its own file name.
        string endpointBase = "https://content.example/app-feature-content/202407-aslhowto/";

        // The slides appear in the fixed order request, consent, get_code, connect, organise, and
        // all of them use the same background colour string. Each image file number matches its
        // position: for example, the third slide's URL is endpointBase + "aslhowto-03.png". Only
        // the first and third slides set BulletPoints. In the Introduction texts, "\n\n" splits a
        // slide's text into separate paragraphs.
        var set = new NewFeatureSetDTO()
        {
            Title = "How to connect to MySL",
            Features = new()
            {
                new()
                {
                    // Each slide's identifier is a fixed key, separate from its title.
                    Identifier = "request",
                    Title = "Request for My Script List",
                    Content = new()
                    {
                        Introduction = "To get started, tap 'Link to MySL' on your profile. You have two options:",

                        BulletPoints = new()
                        {
                            "In the braraRen app, request an activation code from any MelveNor Zalretor Pharmacy your account is linked to.",

                            "On your next pharmacy visit, simply ask for your My Script List activation code."
                        }
                    },
                    Style = new()
                    {
                        BackgroundColor = "#0A5D32"
                    },
                    Image = new()
                    {
                        ImageUrl = endpointBase + "aslhowto-01.png"
                    }
                },

                new()
                {
                    Identifier = "consent",
                    Title = "Provide consent via SMS",
                    Content = new()
                    {
                        Introduction = "Following your request, if your pharmacy doesn’t have your My Script List access you should receive a text message asking for your consent. To give consent, reply with ‘1’.\n\nThis lets your pharmacy provide you with the activation code to connect to your My Script List."
                    },
                    Style = new()
                    {
                        BackgroundColor = "#0A5D32"
                    },
                    Image = new()
                    {
                        ImageUrl = endpointBase + "aslhowto-02.png"
                    }
                },

                new()
                {
                    Identifier = "get_code",
                    Title = "Get your activation code ",
                    Content = new()
                    {
                        Introduction = "When your activation code is ready, you’ll be notified by:",
                        BulletPoints = new()
                        {
                            "*Push notification*: Look out for an alert on your device.",
                            "*Message on braraRen app home*: You’ll see a prompt to finish the setup."
                        }
                    },
                    Style = new()
                    {
                        BackgroundColor = "#0A5D32"
                    },
                    Image = new()
                    {
                        ImageUrl = endpointBase + "aslhowto-03.png"
                    }
                },

                new()
                {
                    Identifier = "connect",
                    Title = "Connect to My Script List",
                    Content = new()
                    {
                        Introduction = "Now that you have your activation code, you can ‘Connect’ to your My Script List.\n\nOnce connected, we’ll combine your scripts from My Script List with those you already have in the braraRen app. This may take a few minutes."
                    },
                    Style = new()
                    {
                        BackgroundColor = "#0A5D32"
                    },
                    Image = new()
                    {
                        ImageUrl = endpointBase + "aslhowto-04.png"
                    }
                },

                new()
                {
                    Identifier = "organise",
                    Title = "Organise your scripts",
                    Content = new()
                    {
                        Introduction = "*Old active scripts*: Archived or deleted scripts from braraRen may reappear when connected to My Script List where My Script List has them as available still.\n\n*Archive scripts*: You can archive but not delete scripts from My Script List to keep your list tidy.\n\n*Keep your paper scripts*: They are still required when collecting your medications, even if listed in the app."
                    },
                    Style = new()
                    {
                        BackgroundColor = "#0A5D32"
                    },
                    Image = new()
                    {
                        ImageUrl = endpointBase + "aslhowto-05.png"
                    }
                },
            }
        };


        // Each image is first removed from every FFImageLoading cache and then preloaded, so a
        // changed image at the same URL is shown and the slides do not load while swiping.
        foreach(var feature in set.Features)
        {
            // A failed image is only logged; the set is still returned, and that slide loads its
            // image when shown.
            try
            {
                // CacheType.All targets every cache level for this URL, and the true argument also
                // asks FFImageLoading to remove similar entries, such as other sizes of the same
                // image.
                await FFImageLoading.ImageService.Instance
                    .InvalidateCacheEntryAsync(feature.Image.ImageUrl, FFImageLoading.Cache.CacheType.All, true);

                // Each image is awaited one at a time, so with five slides Fetch returns only
                // after all five invalidate-and-preload attempts have finished or failed.
                await FFImageLoading.ImageService.Instance.LoadUrl(feature.Image.ImageUrl)
                    .PreloadAsync();
            }
            catch(Exception ex)
            {
                // The slide title goes in as a structured log property, so a failed image can be
                // traced to its slide.
                Logger.Error(ex, "Failed to preload image for feature {Feature}", feature.Title);
            }
        }

        // Returned whether or not any image preload failed, since the catch above swallows each
        // error.
        return set;
    }
}
