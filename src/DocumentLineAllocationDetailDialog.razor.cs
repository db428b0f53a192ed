/*
 * Renders a MudBlazor dialog for editing one allocation of a document line: its quantity, unit,
 * lot details and destination pallet. OnInitializedAsync loads the units, the pallet handling unit
 * type and, for lot-tracked outgoing documents, the product's lots. It then swaps the allocation's
 * unit and lot for the matching loaded instances, so the selects can show them. Every input writes
 * straight onto the passed DocumentLineAllocation. Pack appends a new pallet to the caller's
 * HandlingUnits list, and AddSupplierLayingHouse saves a new producer code on the supplier through
 * the supplier service. Confirm closes the dialog with the allocation as its data, and Cancel
 * closes it without data.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Shared.Data.Entities;
using Shared.Data.Filters;
using Shared.Data.ValueObjects;
using Shared.Interfaces;
using Shared.Util;
using System.Globalization;

namespace Server.Client.Dialogs
{
    /// <summary>
    /// The component is written directly in C# rather than Razor markup, so BuildRenderTree holds
    /// the whole layout and the private methods below are its event handlers.
    /// </summary>
    public class DocumentLineAllocationDetailDialog : ComponentBase
    {
        /// <summary>
        /// This is the hosting dialog instance supplied by MudBlazor. Cancel and Confirm close the
        /// dialog through it, and OnInitializedAsync also cancels through it when parameters are
        /// missing.
        /// </summary>
        [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;
        [Parameter] public required Document Document { get; set; }
        [Parameter] public required DocumentLine DocumentLine { get; set; }
        /// <summary>
        /// This object is edited in place: every ValueChanged callback, the quantity buttons, Pack
        /// and AddSupplierLayingHouse all write to it directly. Edits made before Cancel is pressed
        /// therefore remain on the caller's object.
        /// </summary>
        [Parameter] public required DocumentLineAllocation DocumentLineAllocation { get; set; }
        /// <summary>
        /// The list is the caller's own reference. Pack appends new pallets to it and reads its
        /// unsaved entries to number the next one, so pallets created across several dialog
        /// openings share one counter sequence.
        /// </summary>
        [Parameter] public required List<HandlingUnit> HandlingUnits { get; set; }

        [Inject] private IUOMService UOMService { get; set; } = null!;
        [Inject] private ISupplierService SupplierService { get; set; } = null!;
        [Inject] private ISnackbar Snackbar { get; set; } = null!;
        [Inject] private ILotService LotService { get; set; } = null!;
        [Inject] private IHandlingUnitTypeService HandlingUnitTypeService { get; set; } = null!;
        [Inject] private IDialogService DialogService { get; set; } = null!;

        /// <summary>
        /// This is set once in OnInitializedAsync and read only by Pack, which uses its Id for
        /// every pallet it creates.
        /// </summary>
        private HandlingUnitType _palletHandlingUnitType = null!;

        /// <summary>
        /// Both lists start empty, so any render that happens before OnInitializedAsync finishes
        /// loading shows selects with no options instead of failing.
        /// </summary>
        protected List<UOM> UOMs = [];
        protected List<Lot> Lots = [];

        /// <summary>
        /// Worked example: with 10 ordered and 7 allocated, the difference is 3, and pressing the
        /// difference button adds 3, bringing the quantity back to 10. With 12 allocated, the
        /// difference is -2, and the button subtracts 2.
        /// </summary>
        protected decimal QuantityDifference => OriginalQuantity - DocumentLineAllocation.Quantity;

        /// <summary>
        /// When the quantity already equals the original, the fourth button shows a blank label
        /// instead of 0, and clicking it adds nothing.
        /// </summary>
        private string QuantityDifferenceStr => QuantityDifference == 0 ? "\u00a0" : QuantityDifference.ToString("R"); // nbsp

        /// <summary>
        /// This is the reference quantity for QuantityDifference. It is fixed once in
        /// OnInitializedAsync and never changes while the quantity is edited.
        /// </summary>
        private decimal OriginalQuantity;

        /// <summary>
        /// Sequence numbers in the builder calls must stay constant for each call site, because
        /// Blazor's diffing matches frames by them. Give any new frame its own unused number rather
        /// than renumbering the existing ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.FirstChild);
            builder.AddComponentParameter(2, "ContentStyle", "padding: 10px; margin: 0");
            builder.AddAttribute(3, "TitleContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudText>(4);
                title.AddComponentParameter(5, "Align", Align.Center);
                title.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddContent(7, DocumentLine.Product.Name)));
                title.CloseComponent();
            }));
            builder.AddAttribute(8, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudGrid>(9);
                content.AddComponentParameter(10, "Spacing", 2);
                content.AddAttribute(11, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(12);
                    grid.AddComponentParameter(13, "xs", 12);
                    grid.AddComponentParameter(14, "sm", 9);
                    grid.AddAttribute(15, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudText>(16);
                        item.AddAttribute(17, "ChildContent", (RenderFragment)(text => text.AddContent(18, "Quantidade")));
                        item.CloseComponent();

                        // The field uses the invariant culture and the format 0.######, so a dot
                        // is always the decimal separator and values show at most six decimal
                        // places without trailing zeros.
                        item.OpenComponent<MudNumericField<decimal>>(20);
                        item.AddComponentParameter(21, "HideSpinButtons", true);
                        item.AddComponentParameter(22, "Variant", Variant.Text);
                        item.AddComponentParameter(23, "Format", "0.######");
                        item.AddComponentParameter(24, "Culture", CultureInfo.InvariantCulture);
                        item.AddComponentParameter(25, "Class", "mb-2");
                        item.AddComponentParameter(26, "Value", DocumentLineAllocation.Quantity);
                        // The typed value goes straight into the allocation, with no clamping.
                        // This field can store a negative quantity, whereas the -1 button stops at
                        // zero.
                        item.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => DocumentLineAllocation.Quantity = value));
                        item.CloseComponent();

                        item.OpenComponent<MudGrid>(29);
                        item.AddAttribute(30, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<MudItem>(31);
                            buttons.AddComponentParameter(32, "xs", 3);
                            buttons.AddAttribute(33, "ChildContent", (RenderFragment)(cell =>
                            {
                                cell.OpenComponent<MudButton>(34);
                                cell.AddComponentParameter(35, "FullWidth", true);
                                // The four buttons are: 0 sets the quantity outright; -1 and +1 go
                                // through AdjustQuantity, which never lets the result drop below
                                // zero; and the last button adds QuantityDifference to return to
                                // the original quantity.
                                cell.AddComponentParameter(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetQuantity(0m)));
                                cell.AddAttribute(37, "ChildContent", (RenderFragment)(text => text.AddContent(38, "0")));
                                cell.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            buttons.OpenComponent<MudItem>(40);
                            buttons.AddComponentParameter(41, "xs", 3);
                            buttons.AddAttribute(42, "ChildContent", (RenderFragment)(cell =>
                            {
                                cell.OpenComponent<MudButton>(43);
                                cell.AddComponentParameter(44, "FullWidth", true);
                                cell.AddComponentParameter(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AdjustQuantity(-1m)));
                                cell.AddAttribute(46, "ChildContent", (RenderFragment)(text => text.AddContent(47, "-1")));
                                cell.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            buttons.OpenComponent<MudItem>(49);
                            buttons.AddComponentParameter(50, "xs", 3);
                            buttons.AddAttribute(51, "ChildContent", (RenderFragment)(cell =>
                            {
                                cell.OpenComponent<MudButton>(52);
                                cell.AddComponentParameter(53, "FullWidth", true);
                                cell.AddComponentParameter(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AdjustQuantity(1m)));
                                cell.AddAttribute(55, "ChildContent", (RenderFragment)(text => text.AddContent(56, "+1")));
                                cell.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            buttons.OpenComponent<MudItem>(58);
                            buttons.AddComponentParameter(59, "xs", 3);
                            buttons.AddAttribute(60, "ChildContent", (RenderFragment)(cell =>
                            {
                                cell.OpenComponent<MudButton>(61);
                                cell.AddComponentParameter(62, "FullWidth", true);
                                // QuantityDifference is read inside the lambda, so it uses the
                                // quantity current at click time, not the value from when the
                                // button was rendered.
                                cell.AddComponentParameter(63, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AdjustQuantity(QuantityDifference)));
                                cell.AddAttribute(64, "ChildContent", (RenderFragment)(text => text.AddContent(65, QuantityDifferenceStr)));
                                cell.CloseComponent();
                            }));
                            buttons.CloseComponent();
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(67);
                    grid.AddComponentParameter(68, "xs", 12);
                    grid.AddComponentParameter(69, "sm", 3);
                    grid.AddAttribute(70, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudText>(71);
                        item.AddAttribute(72, "ChildContent", (RenderFragment)(text => text.AddContent(73, "Unidade")));
                        item.CloseComponent();

                        item.OpenComponent<MudSelect<UOM>>(75);
                        item.AddComponentParameter(76, "Dense", true);
                        item.AddComponentParameter(77, "FullWidth", true);
                        item.AddComponentParameter(78, "Value", DocumentLineAllocation.UOM);
                        // The select compares its value with the option objects. This is why
                        // OnInitializedAsync replaces the allocation's UOM with the matching
                        // instance from UOMs.
                        item.AddComponentParameter(79, "ValueChanged", EventCallback.Factory.Create<UOM>(this, value => DocumentLineAllocation.UOM = value));
                        item.AddAttribute(80, "ChildContent", (RenderFragment)(options =>
                        {
                            foreach (var uom in UOMs)
                            {
                                options.OpenComponent<MudSelectItem<UOM>>(81);
                                options.AddComponentParameter(82, "Value", uom);
                                options.AddAttribute(83, "ChildContent", (RenderFragment)(text => text.AddContent(84, uom.Name)));
                                options.CloseComponent();
                            }
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    // This section renders only for lot-tracked products. Outgoing documents pick
                    // an existing lot. Otherwise, raw egg products get fields that edit the
                    // allocation's own Lot in place, and those fields dereference Lot directly.
                    if (DocumentLineAllocation.Product.StockTrackingType.Code == "lot")
                    {
                        if (Document.DocumentType.OperationType == OperationType.Outgoing)
                        {
                            grid.OpenComponent<MudItem>(85);
                            grid.AddComponentParameter(86, "sm", 6);
                            grid.AddComponentParameter(87, "xs", 12);
                            grid.AddAttribute(88, "ChildContent", (RenderFragment)(item =>
                            {
                                item.OpenComponent<MudText>(89);
                                item.AddAttribute(90, "ChildContent", (RenderFragment)(text => text.AddContent(91, "Lote")));
                                item.CloseComponent();

                                item.OpenComponent<MudSelect<Lot>>(93);
                                item.AddComponentParameter(94, "Dense", true);
                                item.AddComponentParameter(95, "FullWidth", true);
                                item.AddComponentParameter(96, "Value", DocumentLineAllocation.Lot);
                                item.AddComponentParameter(97, "ValueChanged", EventCallback.Factory.Create<Lot>(this, value => DocumentLineAllocation.Lot = value));
                                item.AddAttribute(98, "ChildContent", (RenderFragment)(options =>
                                {
                                    // Lots is filled only under the same condition as this branch
                                    // (lot-tracked and outgoing), so in any other case the list
                                    // stays empty.
                                    foreach (var lot in Lots)
                                    {
                                        options.OpenComponent<MudSelectItem<Lot>>(99);
                                        options.AddComponentParameter(100, "Value", lot);
                                        options.AddAttribute(101, "ChildContent", (RenderFragment)(text => text.AddContent(102, lot.Code)));
                                        options.CloseComponent();
                                    }
                                }));
                                item.CloseComponent();
                            }));
                            grid.CloseComponent();
                        }
                        else if (DocumentLineAllocation.Product.ProductType.Code == "rawegg")
                        {
                            grid.OpenComponent<MudItem>(103);
                            grid.AddComponentParameter(104, "sm", 6);
                            grid.AddComponentParameter(105, "xs", 12);
                            grid.AddAttribute(106, "ChildContent", (RenderFragment)(item =>
                            {
                                item.OpenComponent<MudText>(107);
                                item.AddAttribute(108, "ChildContent", (RenderFragment)(text => text.AddContent(109, "Data de Postura")));
                                item.CloseComponent();

                                item.OpenComponent<MudDatePicker>(111);
                                item.AddComponentParameter(112, "Variant", Variant.Text);
                                item.AddComponentParameter(113, "ShowToolbar", false);
                                item.AddComponentParameter(114, "Class", "mb-2");
                                // The lay date, producer code and supplier lot code all write onto
                                // DocumentLineAllocation.Lot itself, not onto a copy.
                                item.AddComponentParameter(115, "Date", DocumentLineAllocation.Lot.LayDate);
                                item.AddComponentParameter(116, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => DocumentLineAllocation.Lot.LayDate = value));
                                item.CloseComponent();
                            }));
                            grid.CloseComponent();

                            grid.OpenComponent<MudItem>(117);
                            grid.AddComponentParameter(118, "sm", 6);
                            grid.AddComponentParameter(119, "xs", 12);
                            grid.AddAttribute(120, "ChildContent", (RenderFragment)(item =>
                            {
                                item.OpenComponent<MudText>(121);
                                item.AddAttribute(122, "ChildContent", (RenderFragment)(text => text.AddContent(123, "Código de Produtor")));
                                item.CloseComponent();

                                item.OpenElement(125, "div");
                                item.AddAttribute(126, "class", "d-flex");

                                item.OpenComponent<MudSelect<string>>(127);
                                item.AddComponentParameter(128, "Dense", true);
                                item.AddComponentParameter(129, "Value", DocumentLineAllocation.Lot.EggProducerCode);
                                item.AddComponentParameter(130, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DocumentLineAllocation.Lot.EggProducerCode = value));
                                item.AddAttribute(131, "ChildContent", (RenderFragment)(options =>
                                {
                                    // The producer code options come from the document's
                                    // supplier's laying houses. With no supplier, or no laying
                                    // house list, the select has no options.
                                    foreach (var supplierLayingHouse in Document.Supplier?.SupplierLayingHouses ?? new List<SupplierLayingHouse>())
                                    {
                                        options.OpenComponent<MudSelectItem<string>>(132);
                                        options.AddComponentParameter(133, "Value", supplierLayingHouse.EggProducerCode);
                                        options.AddAttribute(134, "ChildContent", (RenderFragment)(text => text.AddContent(135, supplierLayingHouse.EggProducerCode)));
                                        options.CloseComponent();
                                    }
                                }));
                                item.CloseComponent();

                                item.OpenComponent<MudButton>(137);
                                // The plus button opens the producer code dialog through
                                // AddSupplierLayingHouse. When that succeeds, the new code is
                                // added to this option list and selected on the lot.
                                item.AddComponentParameter(138, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddSupplierLayingHouse));
                                item.AddComponentParameter(139, "Color", Color.Primary);
                                item.AddComponentParameter(140, "Style", "margin-left: 5px; height: 35px; min-width: 35px");
                                item.AddAttribute(141, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(142, "<i class=\"fa-sharp fa-light fa-plus\"></i>")));
                                item.CloseComponent();

                                item.CloseElement();
                            }));
                            grid.CloseComponent();

                            grid.OpenComponent<MudItem>(143);
                            grid.AddComponentParameter(144, "sm", 6);
                            grid.AddComponentParameter(145, "xs", 12);
                            grid.AddAttribute(146, "ChildContent", (RenderFragment)(item =>
                            {
                                item.OpenComponent<MudText>(147);
                                item.AddAttribute(148, "ChildContent", (RenderFragment)(text => text.AddContent(149, "Código Lote Fornecedor")));
                                item.CloseComponent();

                                item.OpenComponent<MudTextField<string>>(151);
                                item.AddComponentParameter(152, "Variant", Variant.Text);
                                item.AddComponentParameter(153, "Class", "mb-2");
                                item.AddComponentParameter(154, "Value", DocumentLineAllocation.Lot.SupplierLotCode);
                                item.AddComponentParameter(155, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DocumentLineAllocation.Lot.SupplierLotCode = value));
                                item.CloseComponent();
                            }));
                            grid.CloseComponent();
                        }
                    }

                    // The origin handling unit is shown read-only, and only for these four
                    // operation types. For any other type, only the destination field below
                    // appears.
                    if (Document.DocumentType.OperationType == OperationType.Outgoing
                        || Document.DocumentType.OperationType == OperationType.Internal
                        || Document.DocumentType.OperationType == OperationType.External
                        || Document.DocumentType.OperationType == OperationType.Production)
                    {
                        grid.OpenComponent<MudItem>(156);
                        grid.AddComponentParameter(157, "sm", 6);
                        grid.AddComponentParameter(158, "xs", 12);
                        grid.AddAttribute(159, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MudText>(160);
                            item.AddAttribute(161, "ChildContent", (RenderFragment)(text => text.AddContent(162, "Volume Origem")));
                            item.CloseComponent();

                            item.OpenComponent<MudTextField<string>>(164);
                            item.AddComponentParameter(165, "Variant", Variant.Text);
                            // A missing origin handling unit produces a null value, which shows as
                            // an empty read-only field.
                            item.AddComponentParameter(166, "Value", DocumentLineAllocation.OriginHandlingUnit?.LabelCode);
                            item.AddComponentParameter(167, "ReadOnly", true);
                            item.AddComponentParameter(168, "Class", "mb-2");
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }

                    grid.OpenComponent<MudItem>(169);
                    grid.AddComponentParameter(170, "sm", 6);
                    grid.AddComponentParameter(171, "xs", 12);
                    grid.AddAttribute(172, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudText>(173);
                        item.AddAttribute(174, "ChildContent", (RenderFragment)(text => text.AddContent(175, "Volume Destino")));
                        item.CloseComponent();

                        item.OpenComponent<MudTextField<string>>(177);
                        item.AddComponentParameter(178, "Variant", Variant.Text);
                        // The destination is set only by Pack, so this field changes after the
                        // pallet button is pressed and cannot be typed into.
                        item.AddComponentParameter(179, "Value", DocumentLineAllocation.DestinationHandlingUnit?.LabelCode);
                        item.AddComponentParameter(180, "ReadOnly", true);
                        item.AddComponentParameter(181, "Class", "mb-2");
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                content.CloseComponent();
            }));
            // The action bar puts the pallet (Pack) button on the left and Cancelar and Confirmar
            // on the right, using the space-between flex layout.
            builder.AddAttribute(182, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenElement(183, "div");
                actions.AddAttribute(184, "class", "d-flex flex-grow-1 justify-content-between");

                actions.OpenElement(185, "div");
                actions.AddAttribute(186, "class", "d-flex");
                actions.OpenComponent<MudButton>(187);
                actions.AddComponentParameter(188, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Pack));
                actions.AddComponentParameter(189, "Color", Color.Primary);
                actions.AddComponentParameter(190, "Style", "height: 35px; min-width: 35px");
                actions.AddAttribute(191, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(192, "<i class=\"fa-sharp fa-light fa-pallet-boxes\"></i>")));
                actions.CloseComponent();
                actions.CloseElement();

                actions.OpenElement(194, "div");
                actions.AddAttribute(195, "class", "d-flex");
                actions.OpenComponent<MudButton>(196);
                actions.AddComponentParameter(197, "Color", Color.Primary);
                actions.AddComponentParameter(198, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(199, "ChildContent", (RenderFragment)(text => text.AddContent(200, "Cancelar")));
                actions.CloseComponent();
                actions.OpenComponent<MudButton>(202);
                actions.AddComponentParameter(203, "Color", Color.Primary);
                actions.AddComponentParameter(204, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
                actions.AddAttribute(205, "ChildContent", (RenderFragment)(text => text.AddContent(206, "Confirmar")));
                actions.CloseComponent();
                actions.CloseElement();

                actions.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Loads the option lists and fixes OriginalQuantity. The lot query runs only in the
        /// lot-tracked outgoing case, matching the render branch that lists lots.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The parameters are declared required, yet they can still arrive null at runtime. If
            // they do, an error is shown and the dialog is cancelled before anything is loaded.
            if (Document == null || DocumentLine == null || DocumentLineAllocation == null)
            {
                Snackbar.Add("Erro interno", Severity.Error, c => c.SnackbarVariant = Variant.Filled);
                MudDialog.Cancel();
                return;
            }

            if (DocumentLineAllocation.Product.StockTrackingType.Code == "lot" && Document.DocumentType.OperationType == OperationType.Outgoing)
            {
                var lotFilter = new LotFilter
                {
                    ProductId = DocumentLineAllocation.Product.Id!.Value
                };
                Lots = await LotService.GetAllAsync(lotFilter);
                // The allocation's lot is replaced by the instance with the same Id from the
                // loaded list, so the select recognizes it as one of its options. If no loaded lot
                // has that Id, FirstOrDefault sets Lot to null.
                if (DocumentLineAllocation.Lot != null) DocumentLineAllocation.Lot = Lots.FirstOrDefault(lot => lot.Id == DocumentLineAllocation.Lot.Id);
            }
            var handlingUnitTypes = await HandlingUnitTypeService.GetAllAsync();
            // First throws if no handling unit type has the pallet code. This means loading fails
            // outright rather than leaving Pack without a type.
            _palletHandlingUnitType = handlingUnitTypes.First(hut => hut.Code == HandlingUnitType.Pallet);

            UOMs = await UOMService.GetAllAsync();
            // This follows the same swap as for lots. If the unit's Id is absent from UOMs, the
            // allocation's UOM becomes null.
            if (DocumentLineAllocation.UOM != null) DocumentLineAllocation.UOM = UOMs.FirstOrDefault(u => u.Id == DocumentLineAllocation.UOM.Id);

            // The line's ordered quantity is the target. When it is zero, the allocation's
            // quantity at opening is used instead. Example: ordered 0 and allocated 5 gives 5, so
            // the difference button restores the starting value.
            OriginalQuantity = DocumentLine.OrderedQuantity == 0 ? DocumentLineAllocation.Quantity : DocumentLine.OrderedQuantity;
            StateHasChanged();
        }

        /// <summary>
        /// Opens EggProducerCodeDialog at the top center and waits for it to close. Only a string
        /// result is returned; a cancel, or data of any other type, yields null.
        /// </summary>
        private async Task<string?> ShowEggProducerCodeDialog()
        {
            var options = new DialogOptions()
            {
                Position = DialogPosition.TopCenter,
            };

            var parameters = new DialogParameters<EggProducerCodeDialog> { };
            // The first await obtains the dialog reference, and the second waits on its Result
            // until the user closes the dialog.
            var result = await (await DialogService.ShowAsync<EggProducerCodeDialog>(null, parameters, options)).Result;
            if (result != null)
                if (result.Data is string eggProducerCode)
                    return eggProducerCode;

            return null;
        }

        private void SetQuantity(decimal quantity)
        {
            DocumentLineAllocation.Quantity = quantity;
            StateHasChanged();
        }

        /// <summary>
        /// The result is clamped at zero. Example: 0.5 with -1 gives -0.5, which becomes 0; adding
        /// 1 to 0 gives 1.
        /// </summary>
        private void AdjustQuantity(decimal quantity)
        {
            DocumentLineAllocation.Quantity = Math.Max(DocumentLineAllocation.Quantity + quantity, 0m);
            StateHasChanged();
        }

        /// <summary>
        /// Creates a pallet handling unit, appends it to the shared HandlingUnits list and makes it
        /// this allocation's destination. It refuses, with an error message, if a destination is
        /// already set.
        /// </summary>
        private void Pack()
        {
            if (DocumentLineAllocation.DestinationHandlingUnit != null)
            {
                Snackbar.Add("Já paletizado", Severity.Error, c => c.SnackbarVariant = Variant.Filled);
                return;
            }

            // Only unsaved units (those without an Id) are counted. Max over an empty sequence of
            // nullable ints is null, which becomes 0. Example: unsaved counters 1 and 3 give 4,
            // and none gives 1.
            var counter = HandlingUnits.Where(hu => !hu.Id.HasValue).Select(hu => (int?)hu.Counter).Max().GetValueOrDefault() + 1;

            var prefix = Document.DocumentType.OperationType == OperationType.Outgoing ? "SSCC" : "PAL";
            // With counter 4, an outgoing document gets SSCC00000004 (eight digits) and any other
            // type gets PAL0004 (four digits). A counter with more digits than the width is
            // written in full.
            var suffix = Document.DocumentType.OperationType == OperationType.Outgoing ? "D8" : "D4";

            var handlingUnit = new HandlingUnit
            {
                HandlingUnitTypeId = _palletHandlingUnitType.Id,
                Counter = counter,
                LabelCode = $"{prefix}{counter.ToString(suffix)}"
            };

            // The new unit has no Id. It is therefore included in the next counter calculation, on
            // this dialog or another that shares the list.
            HandlingUnits.Add(handlingUnit);
            DocumentLineAllocation.DestinationHandlingUnit = handlingUnit;

            StateHasChanged();
        }

        /// <summary>
        /// Adds a new producer code to the document's supplier and selects it on the lot. It
        /// returns without doing anything when the supplier has no laying house list, when the
        /// allocation has no lot, or when the code dialog returns no string.
        /// </summary>
        private async Task AddSupplierLayingHouse()
        {
            StateHasChanged();
            if (Document.Supplier?.SupplierLayingHouses == null)
            {
                return;
            }

            if (DocumentLineAllocation.Lot == null)
            {
                return;
            }

            var eggProducerCode = await ShowEggProducerCodeDialog();
            if (eggProducerCode == null)
            {
                return;
            }

            var newSupplierLayingHouse = new SupplierLayingHouse
            {
                SupplierId = Document.Supplier.Id,
                EggProducerCode = eggProducerCode
            };

            // The supplier is reloaded with SupplierUtil.Includes and updated through the service,
            // so the code is saved on the stored supplier, not only on the in-memory document.
            var supplier = await SupplierService.FindByIdAsync(Document.Supplier.Id.Value, SupplierUtil.Includes);
            supplier.SupplierLayingHouses.Add(newSupplierLayingHouse);
            await SupplierService.UpdateAsync(supplier);

            // The same new object is also added to the document's supplier list, so the producer
            // code select shows it without reloading the document.
            Document!.Supplier.SupplierLayingHouses.Add(newSupplierLayingHouse);
            DocumentLineAllocation.Lot.EggProducerCode = eggProducerCode;

            StateHasChanged();
        }

        private void Cancel() => MudDialog.Cancel();

        /// <summary>
        /// The dialog result carries the same allocation object that the inputs have been editing
        /// all along.
        /// </summary>
        private void Confirm() => MudDialog.Close(DialogResult.Ok(DocumentLineAllocation));
    }
}
