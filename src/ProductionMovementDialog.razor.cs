/*
 * Asks for a quantity in a MudBlazor dialog that also shows the product name and the destination
 * location as read-only fields, then closes with that decimal as the result. The numeric field is
 * bound two-way to Quantity and captured into QuantityField, so pressing Enter can blur it. The
 * cancel button is rendered only when Cancelable is true. After each render, a missing
 * DestinationLocation brings up a message box and then cancels the dialog.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Shared.Data.Entities;

namespace Server.Client.Dialogs;

public class ProductionMovementDialog : ComponentBase
{
    /// <summary>
    /// Assigned by the reference capture while the quantity field renders. OnQuantityKeyDown uses
    /// it.
    /// </summary>
    private MudNumericField<decimal> QuantityField = default!;

    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = default!;
    /// <summary>
    /// Only Name is read, for the read-only product field.
    /// </summary>
    [Parameter] public required Product Product { get; set; }
    [Parameter] public required Location OriginLocation { get; set; }
    [Parameter] public required Location DestinationLocation { get; set; }
    /// <summary>
    /// Starts at 1 unless the caller passes a value. With Immediate on, each edit writes it back
    /// through ValueChanged, and Confirm returns it.
    /// </summary>
    [Parameter] public decimal Quantity { get; set; } = 1;
    /// <summary>
    /// False by default, so only the Confirm button is shown.
    /// </summary>
    [Parameter] public bool Cancelable { get; set; } = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddAttribute(2, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(3);
            title.AddComponentParameter(4, "Typo", Typo.h6);
            title.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(6, "Devolver ao Armazém")));
            title.CloseComponent();
        }));
        builder.AddAttribute(7, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudGrid>(8);
            content.AddAttribute(9, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(10);
                grid.AddComponentParameter(11, "xs", 12);
                grid.AddAttribute(12, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudTextField<string>>(13);
                    item.AddComponentParameter(14, "ReadOnly", true);
                    item.AddComponentParameter(15, "Disabled", true);
                    item.AddComponentParameter(16, "Label", "Produto");
                    item.AddComponentParameter(17, "Value", Product.Name);
                    item.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Product.Name = value; }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(20);
                grid.AddComponentParameter(21, "xs", 12);
                grid.AddAttribute(22, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudTextField<string>>(23);
                    item.AddComponentParameter(24, "ReadOnly", true);
                    item.AddComponentParameter(25, "Disabled", true);
                    item.AddComponentParameter(26, "Label", "Armazem Destino");
                    // The null-conditional lets rendering finish when DestinationLocation is
                    // absent. OnAfterRenderAsync can then report the missing parameter instead of
                    // rendering failing first.
                    item.AddComponentParameter(27, "Value", DestinationLocation?.Name);
                    item.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { DestinationLocation.Name = value; }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(30);
                grid.AddComponentParameter(31, "xs", 12);
                grid.AddAttribute(32, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudNumericField<decimal>>(33);
                    item.AddComponentParameter(34, "Variant", Variant.Text);
                    item.AddComponentParameter(35, "Format", "0.######");
                    // The invariant culture always uses "." as the decimal separator, whatever the
                    // user's locale. Together with the format, 2.50 displays as "2.5".
                    item.AddComponentParameter(36, "Culture", CultureInfo.InvariantCulture);
                    item.AddComponentParameter(37, "Immediate", true);
                    item.AddComponentParameter(38, "Label", "Quantidade");
                    item.AddComponentParameter(39, "AutoFocus", true);
                    // Routes key presses to OnQuantityKeyDown, which acts only on Enter.
                    item.AddComponentParameter(40, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnQuantityKeyDown));
                    item.AddComponentParameter(41, "Value", Quantity);
                    item.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => { Quantity = value; }));
                    item.AddComponentReferenceCapture(43, component => QuantityField = (MudNumericField<decimal>)component);
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(44, "DialogActions", (RenderFragment)(actions =>
        {
            // When this is false, Confirm is the only action button offered.
            if (Cancelable)
            {
                actions.OpenComponent<MudButton>(45);
                actions.AddComponentParameter(46, "Color", Color.Secondary);
                actions.AddComponentParameter(47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MudDialog.Cancel()));
                actions.AddAttribute(48, "ChildContent", (RenderFragment)(text => text.AddContent(49, "Cancelar")));
                actions.CloseComponent();
            }
            actions.OpenComponent<MudButton>(50);
            actions.AddComponentParameter(51, "Color", Color.Primary);
            actions.AddComponentParameter(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            actions.AddAttribute(53, "ChildContent", (RenderFragment)(text => text.AddContent(54, "Confirmar")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs after every render, not just the first. Awaiting the message box means the dialog is
    /// cancelled only after the user dismisses it.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        //if the destination location is missing, show an error message
        if (DestinationLocation is null)
        {
            await DialogService.ShowMessageBox("Erro", "Parâmetro obrigatório ausente.");
            MudDialog.Cancel();
        }
    }

    /// <summary>
    /// Enter only removes focus from the quantity field. It does not confirm; the user still has to
    /// press the Confirm button. All other keys are ignored.
    /// </summary>
    private async Task OnQuantityKeyDown(KeyboardEventArgs args)
    {
        if (args.Key == "Enter")
        {
            await QuantityField.BlurAsync();
        }
    }

    /// <summary>
    /// The decimal is returned unchanged in DialogResult.Data. No range check is made, so zero or
    /// negative input is passed on as typed.
    /// </summary>
    private void Confirm()
    {
        MudDialog.Close(DialogResult.Ok(Quantity));
    }

    /// <summary>
    /// Used only by OnAfterRenderAsync to show the missing-parameter message.
    /// </summary>
    [Inject] private IDialogService DialogService { get; set; } = default!;
}
