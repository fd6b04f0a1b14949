/*
 * Value-compared record pairing a button style with its label text.
 */
namespace BraraRen.Mobile.Core.Screens.Scene.Models;

public record SelrefenButtonState(SelrefenButtonStyle Style, string Text);
