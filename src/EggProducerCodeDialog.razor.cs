/*
 * Dialog logic that closes with an OK result carrying the entered code, which may be null.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Server.Client.Dialogs;

public partial class EggProducerCodeDialog
{
    [CascadingParameter]
    IMudDialogInstance MudDialog { get; set; } = null!;
    private string? code;
    private void Confirm() => MudDialog.Close(DialogResult.Ok(code));
}
