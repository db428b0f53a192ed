/*
 * Each test class gets a fresh bUnit context whose services hold MudBlazor's services and one
 * in-memory backend, registered under every interface the dialogs inject. A test fills Backend's
 * lists, calls OpenAsync to render the providers and show the dialog, and then drives it through
 * Button, ClickAsync and InputAsync. All three route their events through FireAsync's retry. Page
 * is set only by OpenAsync, so every helper that reads it needs OpenAsync to have run first.
 */
using AngleSharp.Dom;
using Bunit;
using Bunit.Rendering;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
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
        // In loose mode, JavaScript calls that no test has set up return default results instead
        // of failing the test.
        Context.JSInterop.Mode = JSRuntimeMode.Loose;
        Context.Services.AddMudServices();
        Backend.AddTo(Context.Services);
    }

    protected async Task<IDialogReference> OpenAsync<TDialog>(DialogParameters parameters) where TDialog : IComponent
    {
        // IDialogService shows dialogs only inside a rendered MudDialogProvider. The popover and
        // snackbar providers host the open select lists and the messages that the tests search
        // for.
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
        // ShowAsync runs on the renderer's dispatcher. The returned reference's Result completes
        // only when the dialog closes.
        return await Page.InvokeAsync(() => dialogService.ShowAsync<TDialog>(null, parameters));
    }

    /// <summary>
    /// Text is matched exactly after trimming. Index picks among buttons with the same label, and
    /// ElementAt throws if there are too few.
    /// </summary>
    protected IElement Button(string text, int index = 0) =>
        Page.FindAll("button").Where(button => button.TextContent.Trim() == text).ElementAt(index);

    // MudBlazor renders again on its own timers, which can replace an element's handler between finding
    // and firing it: the element is then found again.
    protected async Task FireAsync(Func<IElement> find, Func<IElement, Task> fire)
    {
        // The when filter retries attempts 1 to 9, 50 ms apart, so a tenth
        // UnknownEventHandlerIdException reaches the test; other exceptions are never retried.
        for (var attempt = 1; ; attempt++)
        {
            try
            {
                await fire(find());
                return;
            }
            catch (UnknownEventHandlerIdException) when (attempt < 10)
            {
                await Task.Delay(50);
            }
        }
    }

    protected Task ClickAsync(Func<IElement> find) => FireAsync(find, element => element.ClickAsync(new MouseEventArgs()));

    protected Task ClickAsync(string button) => ClickAsync(() => Button(button));

    /// <summary>
    /// Sends an input event carrying the text as its value.
    /// </summary>
    protected Task InputAsync(string selector, string value) =>
        FireAsync(() => Page.Find(selector), element => element.InputAsync(new ChangeEventArgs { Value = value }));

    /// <summary>
    /// Nothing is set up asynchronously; the constructor does it all.
    /// </summary>
    public Task InitializeAsync() => Task.CompletedTask;

    public async Task DisposeAsync() => await Context.DisposeAsync();
}
