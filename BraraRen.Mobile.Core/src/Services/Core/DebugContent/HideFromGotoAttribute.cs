/*
 * Marker attribute: page types carrying it are left out of MagicDebugHeader's Go to picker.
 */
using System;

namespace BraraRen.Mobile.Core.Services.Core.DebugContent;

public class HideFromGotoAttribute: Attribute
{
}
