using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Reporting.Interfaces;
using Shared.Interfaces;
using Stubs;

namespace Server.Client.Dialogs.Tests;

// Opens a dialog as the application does: through IDialogService, inside rendered MudBlazor providers,
// with every service handed in by one in-memory backend.
public abstract class DialogTest : IAsyncLifetime
{
    protected readonly BunitContext Context = new();
    protected readonly InMemoryBackend Backend = new();
    protected IRenderedComponent<IComponent> Page = null!;

    protected DialogTest()
    {
        Context.JSInterop.Mode = JSRuntimeMode.Loose;
        Context.Services.AddMudServices();
        Context.Services.AddSingleton<IUOMService>(Backend);
        Context.Services.AddSingleton<ILotService>(Backend);
        Context.Services.AddSingleton<IHandlingUnitTypeService>(Backend);
        Context.Services.AddSingleton<ISupplierService>(Backend);
        Context.Services.AddSingleton<IProductService>(Backend);
        Context.Services.AddSingleton<IInventoryService>(Backend);
        Context.Services.AddSingleton<ITerminalPrinterService>(Backend);
        Context.Services.AddSingleton<IReportFileService>(Backend);
    }

    protected async Task<IDialogReference> OpenAsync<TDialog>(DialogParameters parameters) where TDialog : IComponent
    {
        Page = Context.Render(builder =>
        {
            builder.OpenComponent<MudPopoverProvider>(0);
            builder.CloseComponent();
            builder.OpenComponent<MudDialogProvider>(1);
            builder.CloseComponent();
            builder.OpenComponent<MudSnackbarProvider>(2);
            builder.CloseComponent();
        });
        var dialogService = Context.Services.GetRequiredService<IDialogService>();
        return await Page.InvokeAsync(() => dialogService.ShowAsync<TDialog>(null, parameters));
    }

    protected IElement Button(string text) =>
        Page.FindAll("button").Single(button => button.TextContent.Trim() == text);

    public Task InitializeAsync() => Task.CompletedTask;

    public async Task DisposeAsync() => await Context.DisposeAsync();
}
