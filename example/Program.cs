/*
 * Starts a Blazor Server app with MudBlazor, fills an InMemoryBackend with sample units, egg
 * products, stock movements, lots, a pallet handling-unit type, suppliers, terminal printers and
 * report files, then registers that one instance and runs the app. All seeding and registration
 * happen before builder.Build(), because the service collection can't be changed once the app is
 * built.
 */
using Example.Components;
using MudBlazor.Services;
using Shared.Data.Entities;
using Stubs;

var builder = WebApplication.CreateBuilder(args);
// Serves static web assets of referenced packages, such as MudBlazor's, in any environment.
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddMudServices();

// The application's services, served here by the in-memory stand-in from stubs/.
var backend = new InMemoryBackend();
backend.UOMs.AddRange([new UOM { Id = Guid.NewGuid(), Name = "UN" }, new UOM { Id = Guid.NewGuid(), Name = "KG" }, new UOM { Id = Guid.NewGuid(), Name = "DZ" }]);
// One tracking-type instance is shared by raw and liquid egg, so a change to it shows on both
// products.
var lotTracked = new StockTrackingType { Code = "lot" };
var rawEgg = new Product { Id = Guid.NewGuid(), Reference = "OVC", Name = "Ovo Cru", ProductType = new ProductType { Code = "rawegg" }, StockTrackingType = lotTracked };
var liquidEgg = new Product { Id = Guid.NewGuid(), Reference = "OVL", Name = "Ovo Líquido Pasteurizado", ProductType = new ProductType { Code = "eggproduct" }, StockTrackingType = lotTracked };
var tray = new Product { Id = Guid.NewGuid(), Reference = "TAB30", Name = "Tabuleiro 30", ProductType = new ProductType { Code = "packaging" }, StockTrackingType = new StockTrackingType { Code = "none" } };
backend.Products.AddRange([rawEgg, liquidEgg, tray]);
// Entries are (product id, signed quantity) pairs; raw egg gets 3600 and -720, which net to 2880.
backend.StockMovements.AddRange([(rawEgg.Id.Value, 3600m), (rawEgg.Id.Value, -720m), (liquidEgg.Id.Value, 250.5m), (tray.Id.Value, 1200m)]);
// The raw-egg lot carries producer code 2PT1234, the same code given below to the first supplier's
// laying house.
backend.Lots.AddRange([
    new Lot { Id = Guid.NewGuid(), ProductId = liquidEgg.Id.Value, Code = "L2026-101" },
    new Lot { Id = Guid.NewGuid(), ProductId = liquidEgg.Id.Value, Code = "L2026-102" },
    new Lot { Id = Guid.NewGuid(), ProductId = rawEgg.Id.Value, Code = "L2026-201", EggProducerCode = "2PT1234" }]);
backend.HandlingUnitTypes.Add(new HandlingUnitType { Id = Guid.NewGuid(), Code = HandlingUnitType.Pallet });
string[] supplierNames = ["Aviário Central", "Quinta do Vale", "Ovos da Serra", "Granja São Pedro", "Aviário do Norte", "Quinta das Galinhas", "Ovos do Ribatejo"];
for (var i = 0; i < supplierNames.Length; i++)
{
    // The 000 format pads the index, so i = 0 gives F001 and the seventh supplier gets F007.
    backend.Suppliers.Add(new Supplier { Id = Guid.NewGuid(), Code = $"F{i + 1:000}", Name = supplierNames[i] });
}
backend.Suppliers[0].SupplierLayingHouses.Add(new SupplierLayingHouse { SupplierId = backend.Suppliers[0].Id, EggProducerCode = "2PT1234" });
var office = Guid.NewGuid();
var warehouse = Guid.NewGuid();
backend.TerminalPrinters.AddRange([
    new TerminalPrinter { Id = Guid.NewGuid(), TerminalId = office, Name = "Laser Escritório" },
    new TerminalPrinter { Id = Guid.NewGuid(), TerminalId = warehouse, Name = "Zebra Cais" },
    new TerminalPrinter { Id = Guid.NewGuid(), TerminalId = warehouse, Name = "Zebra Embalagem" }]);
// TypeId groups the reports: documents has two, and pallet and packaging labels have one each.
backend.ReportFiles.AddRange([
    new ReportFile { Id = "guia", Name = "Guia de Remessa", TypeId = "documents" },
    new ReportFile { Id = "fatura", Name = "Fatura", TypeId = "documents" },
    new ReportFile { Id = "palete", Name = "Etiqueta Palete", TypeId = "palletLabels" },
    new ReportFile { Id = "caixa", Name = "Etiqueta Caixa", TypeId = "packagingLabels" }]);

// Registered as the very instance just seeded, so every resolution of InMemoryBackend sees this
// data.
builder.Services.AddSingleton(backend);
backend.AddTo(builder.Services);

var app = builder.Build();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();
