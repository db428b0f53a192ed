/*
 * Renders a MudBlazor dialog, built in code, for editing a terminal's three print targets:
 * documents, pallet labels and packaging labels. Each target has a printer, a report and a copy
 * count. On initialization it snapshots the report and copy values and loads the printer list and
 * the three report lists in parallel. It then matches the terminal's stored printer terminal id
 * and name against the loaded printers. Report and copy edits are written into Terminal as the
 * user makes them, while printer choices stay in fields until Confirm copies them over. Cancel
 * restores the snapshot, so Terminal ends as it started.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Reporting.Interfaces;
using Shared.Data.Entities;
using Shared.Interfaces;

namespace Server.Client.Dialogs
{
    public class TerminalSettingsDialog : ComponentBase
    {
        /// <summary>
        /// Supplied by the enclosing MudBlazor dialog. Cancel and Confirm close the dialog through
        /// it, so the component only works when it is shown as a dialog.
        /// </summary>
        [CascadingParameter]
        IMudDialogInstance MudDialog { get; set; } = null!;

        /// <summary>
        /// Edited in place. Report ids and copy counts change on every input, while the printer
        /// fields change only in Confirm.
        /// </summary>
        [Parameter]
        public required Terminal Terminal { get; set; }

        /// <summary>
        /// Services are injected by the framework before OnInitializedAsync runs, which is the
        /// first place they are used.
        /// </summary>
        [Inject] private ITerminalPrinterService TerminalPrinterService { get; set; } = null!;
        [Inject] private IReportFileService ReportFileService { get; set; } = null!;

        /// <summary>
        /// Shared by all three printer selects as their option list. RefreshTerminalPrinters
        /// re-points the selected fields at instances from this list after each reload.
        /// </summary>
        public List<TerminalPrinter> TerminalPrinters = new List<TerminalPrinter>();
        /// <summary>
        /// Pending printer choices kept apart from Terminal until Confirm. Null means no printer,
        /// and Confirm writes that as a null terminal id and name.
        /// </summary>
        private TerminalPrinter? SelectedDocumentTerminalPrinter;
        public TerminalPrinter? SelectedPalletLabelTerminalPrinter;
        public TerminalPrinter? SelectedPackagingLabelTerminalPrinter;
        public List<ReportFile> DocumentReports = new List<ReportFile>();
        public List<ReportFile> PalletLabelReports = new List<ReportFile>();
        public List<ReportFile> PackagingLabelReports = new List<ReportFile>();
        /// <summary>
        /// Report ids and copy counts in the order document, pallet label, packaging label. Cancel
        /// deconstructs the tuple back in the same order, so both tuples must keep matching
        /// positions.
        /// </summary>
        private (string?, int, string?, int, string?, int) OriginalReports;

        /// <summary>
        /// Sequence numbers are fixed literals per call site, as Blazor's diffing expects. Grid
        /// items and buttons get spaced numbers (10, 20, …) and each opens its own region, so their
        /// inner numbering can restart at 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.FirstChild);
            builder.AddComponentParameter(2, "ContentStyle", "padding: 0; margin: 0");
            builder.AddAttribute(3, "TitleContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudText>(0);
                title.AddComponentParameter(1, "Align", Align.Center);
                title.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Definições de Terminal")));
                title.CloseComponent();
            }));
            builder.AddAttribute(4, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudGrid>(0);
                content.AddComponentParameter(1, "Spacing", 4);
                content.AddComponentParameter(2, "Class", "p-4");
                content.AddAttribute(3, "ChildContent", (RenderFragment)(grid =>
                {
                    // Each row is a printer select six columns wide followed by a report select
                    // and a copies field of three columns each. 6 + 3 + 3 fills the 12-column grid
                    // from sm upward.
                    AddGridItem(grid, 10, 6, "Impressora Documentos",
                        PrinterSelect(SelectedDocumentTerminalPrinter, value => SelectedDocumentTerminalPrinter = value));
                    // These setters write straight into Terminal, which is why Cancel has to put
                    // these values back.
                    AddGridItem(grid, 20, 3, "Relatório Documento",
                        ReportSelect(DocumentReports, Terminal.DocumentReport, value => Terminal.DocumentReport = value));
                    AddGridItem(grid, 30, 3, "Nº Cópias",
                        CopiesField(Terminal.DocumentNumCopies, value => Terminal.DocumentNumCopies = value));

                    AddGridItem(grid, 40, 6, "Impressora Etiquetas Palete",
                        PrinterSelect(SelectedPalletLabelTerminalPrinter, value => SelectedPalletLabelTerminalPrinter = value));
                    AddGridItem(grid, 50, 3, "Relatório Etiquetas Palete",
                        ReportSelect(PalletLabelReports, Terminal.PalletLabelReport, value => Terminal.PalletLabelReport = value));
                    AddGridItem(grid, 60, 3, "Nº Cópias",
                        CopiesField(Terminal.PalletLabelNumCopies, value => Terminal.PalletLabelNumCopies = value));

                    AddGridItem(grid, 70, 6, "Impressora Etiquetas Embalagem",
                        PrinterSelect(SelectedPackagingLabelTerminalPrinter, value => SelectedPackagingLabelTerminalPrinter = value));
                    AddGridItem(grid, 80, 3, "Relatório Etiquetas Embalagem",
                        ReportSelect(PackagingLabelReports, Terminal.PackagingLabelReport, value => Terminal.PackagingLabelReport = value));
                    AddGridItem(grid, 90, 3, "Nº Cópias",
                        CopiesField(Terminal.PackagingLabelNumCopies, value => Terminal.PackagingLabelNumCopies = value));
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(5, "DialogActions", (RenderFragment)(actions =>
            {
                // Cancel is added before Gravar, so it renders first in the action area.
                AddActionButton(actions, 10, "Cancelar", Cancel);
                AddActionButton(actions, 20, "Gravar", Confirm);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Places a label and any field fragment in a MudItem. The item spans the full row on
        /// extra-small screens (xs 12) and width columns from sm up. The region keeps the fixed
        /// inner sequence numbers from clashing when this is called several times under one parent.
        /// </summary>
        private void AddGridItem(RenderTreeBuilder builder, int sequence, int width, string label, RenderFragment field)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", 12);
            builder.AddComponentParameter(2, "sm", width);
            builder.AddComponentParameter(3, "md", width);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudText>(0);
                item.AddAttribute(1, "ChildContent", (RenderFragment)(text => text.AddContent(0, label)));
                item.CloseComponent();
                // The field fragment renders directly after the label text inside the same item.
                item.AddContent(2, field);
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns a fragment so AddGridItem can place it. value is captured when BuildRenderTree
        /// runs.
        /// </summary>
        private RenderFragment PrinterSelect(TerminalPrinter? value, Action<TerminalPrinter> setValue) => builder =>
        {
            builder.OpenComponent<MudSelect<TerminalPrinter>>(0);
            builder.AddComponentParameter(1, "Modal", true);
            builder.AddComponentParameter(2, "Dense", true);
            builder.AddComponentParameter(3, "Value", value);
            // A callback created with this as receiver re-renders the component after setValue
            // runs, so the next render captures the new selection.
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<TerminalPrinter>(this, setValue));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(options =>
            {
                // Options are read from TerminalPrinters at render time, so a reload appears on
                // the next render. An empty list gives a select with no options.
                foreach (var terminalPrinter in TerminalPrinters)
                {
                    options.OpenComponent<MudSelectItem<TerminalPrinter>>(0);
                    options.AddComponentParameter(1, "Value", terminalPrinter);
                    options.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, terminalPrinter.Name)));
                    options.CloseComponent();
                }
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Binds a report id string. Each option's value is the ReportFile Id while its Name is
        /// displayed, so Terminal stores ids rather than names.
        /// </summary>
        private RenderFragment ReportSelect(List<ReportFile> reports, string value, Action<string> setValue) => builder =>
        {
            builder.OpenComponent<MudSelect<string>>(0);
            builder.AddComponentParameter(1, "Modal", true);
            builder.AddComponentParameter(2, "Dense", true);
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(options =>
            {
                foreach (var reportFile in reports)
                {
                    options.OpenComponent<MudSelectItem<string>>(0);
                    options.AddComponentParameter(1, "Value", reportFile.Id);
                    options.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, reportFile.Name)));
                    options.CloseComponent();
                }
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Copy counts are bound the same way as the selects: value is captured per render and
        /// setValue writes into Terminal.
        /// </summary>
        private RenderFragment CopiesField(int value, Action<int> setValue) => builder =>
        {
            builder.OpenComponent<MudNumericField<int>>(0);
            // Immediate makes the field raise ValueChanged on each input instead of on blur, so
            // the Terminal count follows typing.
            builder.AddComponentParameter(1, "Immediate", true);
            builder.AddComponentParameter(2, "Variant", Variant.Text);
            builder.AddComponentParameter(3, "Class", "mb-2");
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<int>(this, setValue));
            builder.CloseComponent();
        };

        /// <summary>
        /// Wraps a parameterless handler as a click callback, discarding the MouseEventArgs. The
        /// region lets both buttons reuse the same inner sequence numbers.
        /// </summary>
        private void AddActionButton(RenderTreeBuilder builder, int sequence, string text, Action onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudButton>(0);
            builder.AddComponentParameter(1, "Color", Color.Primary);
            builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(caption => caption.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The snapshot is taken before the first await. Blazor can render when initialization
        /// yields, so taking it there records the caller's values before the user can edit them.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            OriginalReports = (Terminal.DocumentReport, Terminal.DocumentNumCopies, Terminal.PalletLabelReport, Terminal.PalletLabelNumCopies,
                Terminal.PackagingLabelReport, Terminal.PackagingLabelNumCopies);
            // The four loads run concurrently, and each calls StateHasChanged when it finishes, so
            // the lists fill in one by one. Printer matching waits for all of them because it
            // searches TerminalPrinters.
            await Task.WhenAll(
                RefreshTerminalPrinters(),
                RefreshDocumentReports(),
                RefreshPalletLabelReports(),
                RefreshPackagingLabelReports());
            // Terminal stores a printer only as a terminal id plus a name, so both must match. For
            // example, stored id 5 and name "Label1" select the first loaded printer whose
            // TerminalId is 5 and Name is "Label1". A missing id, a blank name or no match leaves
            // the selection null.
            SelectedDocumentTerminalPrinter = null;
            if (Terminal.DocumentPrinterTerminalId != null && !String.IsNullOrWhiteSpace(Terminal.DocumentPrinter))
            {
                SelectedDocumentTerminalPrinter = TerminalPrinters.FirstOrDefault(tp => tp.TerminalId == Terminal.DocumentPrinterTerminalId &&
                                                                                        tp.Name == Terminal.DocumentPrinter);
            }
            SelectedPalletLabelTerminalPrinter = null;
            if (Terminal.PalletLabelPrinterTerminalId != null && !String.IsNullOrWhiteSpace(Terminal.PalletLabelPrinter))
            {
                SelectedPalletLabelTerminalPrinter = TerminalPrinters.FirstOrDefault(tp => tp.TerminalId == Terminal.PalletLabelPrinterTerminalId &&
                                                                                            tp.Name == Terminal.PalletLabelPrinter);
            }
            SelectedPackagingLabelTerminalPrinter = null;
            if (Terminal.PackagingLabelPrinterTerminalId != null && !String.IsNullOrWhiteSpace(Terminal.PackagingLabelPrinter))
            {
                SelectedPackagingLabelTerminalPrinter = TerminalPrinters.FirstOrDefault(tp => tp.TerminalId == Terminal.PackagingLabelPrinterTerminalId &&
                                                                                            tp.Name == Terminal.PackagingLabelPrinter);
            }
        }

        /// <summary>
        /// Reloads printers with their Terminal navigation included and keeps each current
        /// selection across the reload. It remembers the selected Id, clears the field, refills the
        /// list and looks the Id up again. A printer that is no longer returned leaves its
        /// selection null.
        /// </summary>
        protected async Task RefreshTerminalPrinters()
        {
            // The list is emptied before the await, so it has no entries while the service call is
            // pending.
            TerminalPrinters.Clear();
            string[] includes = new string[] { nameof(Terminal) };
            var items = await TerminalPrinterService.GetAllAsync(includes, false);
            // Ids are captured because the old instances will not be in the new list. On the first
            // load all three are null, so OnInitializedAsync does the matching instead.
            var selectedDocumentTerminalPrinterId = SelectedDocumentTerminalPrinter?.Id;
            SelectedDocumentTerminalPrinter = null;
            var selectedPalletLabelTerminalPrinterId = SelectedPalletLabelTerminalPrinter?.Id;
            SelectedPalletLabelTerminalPrinter = null;
            var selectedPackagingLabelTerminalPrinterId = SelectedPackagingLabelTerminalPrinter?.Id;
            SelectedPackagingLabelTerminalPrinter = null;
            foreach (var item in items)
            {
                TerminalPrinters.Add(item);
            }
            if (selectedDocumentTerminalPrinterId != null)
            {
                SelectedDocumentTerminalPrinter = TerminalPrinters.FirstOrDefault(tp => tp.Id == selectedDocumentTerminalPrinterId);
            }
            if (selectedPalletLabelTerminalPrinterId != null)
            {
                SelectedPalletLabelTerminalPrinter = TerminalPrinters.FirstOrDefault(tp => tp.Id == selectedPalletLabelTerminalPrinterId);
            }
            if (selectedPackagingLabelTerminalPrinterId != null)
            {
                SelectedPackagingLabelTerminalPrinter = TerminalPrinters.FirstOrDefault(tp => tp.Id == selectedPackagingLabelTerminalPrinterId);
            }
            // Selections and options changed outside a UI event, so a render is requested
            // explicitly.
            StateHasChanged();
        }

        /// <summary>
        /// Replaces the list instance instead of clearing it. The select fragments read the field
        /// when they render, so the new list is picked up. The type id string chooses which report
        /// files are returned.
        /// </summary>
        protected async Task RefreshPalletLabelReports()
        {
            PalletLabelReports = await ReportFileService.GetByTypeIdAsync("palletLabels", false);
            StateHasChanged();
        }

        protected async Task RefreshPackagingLabelReports()
        {
            // Same pattern as the pallet label load, with its own type id.
            PackagingLabelReports = await ReportFileService.GetByTypeIdAsync("packagingLabels", false);
            StateHasChanged();
        }

        protected async Task RefreshDocumentReports()
        {
            // Same pattern, loading the reports offered for documents.
            DocumentReports = await ReportFileService.GetByTypeIdAsync("documents", false);
            StateHasChanged();
        }

        /// <summary>
        /// Restores only the values that were edited in place. Printer choices never reached
        /// Terminal, so closing simply discards them.
        /// </summary>
        void Cancel()
        {
            (Terminal.DocumentReport, Terminal.DocumentNumCopies, Terminal.PalletLabelReport, Terminal.PalletLabelNumCopies,
                Terminal.PackagingLabelReport, Terminal.PackagingLabelNumCopies) = OriginalReports;
            MudDialog.Cancel();
        }

        /// <summary>
        /// Copies each pending printer's TerminalId and Name onto Terminal, and a null selection
        /// clears both. Reports and copies are already in Terminal, so Close is called without a
        /// result.
        /// </summary>
        void Confirm()
        {
            Terminal.DocumentPrinterTerminalId = SelectedDocumentTerminalPrinter?.TerminalId;
            Terminal.DocumentPrinter = SelectedDocumentTerminalPrinter?.Name;
            Terminal.PalletLabelPrinterTerminalId = SelectedPalletLabelTerminalPrinter?.TerminalId;
            Terminal.PalletLabelPrinter = SelectedPalletLabelTerminalPrinter?.Name;
            Terminal.PackagingLabelPrinterTerminalId = SelectedPackagingLabelTerminalPrinter?.TerminalId;
            Terminal.PackagingLabelPrinter = SelectedPackagingLabelTerminalPrinter?.Name;
            MudDialog.Close();
        }
    }
}
