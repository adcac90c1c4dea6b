/*
 * Base page that ties every page derived from it to the shared WebSocketWrapper connection while
 * that page is on screen. On appearing it watches network changes and two wrapper messages, and on
 * disappearing it removes all three subscriptions. Losing the network force-closes an open socket.
 * Regaining it, or choosing retry after a close, re-reads the stored appId and runs Setup, Init
 * and OpenFromRoot in that order. A reconnection that fails comes back as a message that shows a
 * final warning.
 */
using Plugin.Connectivity;
using PerpetualEngine.Storage;
using NorreNex.WebSockets;
using System;
using Xamarin.Forms;

namespace NorreNex.Pages
{
    /// <summary>
    /// Pagina di base che serve a segnare tutte le pagine legate alla connettività
    /// </summary>
    public class BasePage : ContentPage
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Added here and removed in OnDisappearing, so only the page on screen reacts. Without
            // the removal, each appearance would add another handler.
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;

            // gestione di eventi con il servizio non disponibile
            MessagingCenter.Subscribe<WebSocketWrapper>(this, "ConnectionClose", (sender) => {            
                // Posted to the main thread so the alert is shown from UI code, whichever thread
                // sent the message.
                Device.BeginInvokeOnMainThread(() => {
                    ShowRetryPopup();
                });
            });

            // gestione del mancato ricollegamento al servizio
            MessagingCenter.Subscribe<WebSocketWrapper>(this, "NotAbleToReconnect", (sender) => {
                Device.BeginInvokeOnMainThread(async () => {
                    await Application.Current.MainPage.DisplayAlert("Attenzione!", "La connessione al servizio non è disponibile. Verifica la connessione alla rete e riprova.", "Ok");
                });
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            CrossConnectivity.Current.ConnectivityChanged -= Current_ConnectivityChanged;
            MessagingCenter.Unsubscribe<WebSocketWrapper>(this, "ConnectionClose");
            MessagingCenter.Unsubscribe<WebSocketWrapper>(this, "NotAbleToReconnect");
        }

        /// <summary>
        /// The two checks are exclusive on e.IsConnected. Going offline with an open socket forces
        /// a close, and ForceClose raises ConnectionClose, which leads to the retry popup. Coming
        /// online with no socket and no attempt in progress starts a reconnect. The Connecting
        /// check keeps a second attempt from starting while OpenFromRoot is still waiting.
        /// </summary>
        private void Current_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e) // mancanza di internet deconnessione websocket automatica
        {                     
            if (!e.IsConnected && WebSocketWrapper.Instance.IsOpen)
            {
                WebSocketWrapper.Instance.ForceClose();             
            }

            // appena torno online, riprovo a mettermi online
            if (e.IsConnected && !WebSocketWrapper.Instance.IsOpen && !WebSocketWrapper.Instance.Connecting)
            {
                string appId = SimpleStorage.EditGroup("NorreNexStorage").Get("appId");
                // Setup stores the id, Init builds a fresh connection with its handlers, and
                // OpenFromRoot connects. OpenFromRoot sends NotAbleToReconnect if its 20-second
                // wait ends without the socket opening.
                WebSocketWrapper.Instance.Setup(appId);
                WebSocketWrapper.Instance.Init();
                WebSocketWrapper.Instance.OpenFromRoot();
            }
        }

        /// <summary>
        /// async void because it runs fire-and-forget from the main-thread callback.
        /// </summary>
        private async void ShowRetryPopup()
        {
            var res = await Application.Current.MainPage.DisplayAlert("Attenzione!", "Connessione al servizio non disponibile.", "Riprova", "Annulla");
            // res is true when the first button, the retry choice, is pressed.
            if (res) // scelto riprova
            { 
                // Skips reconnecting if the socket reopened while the alert was on screen.
                if (!WebSocketWrapper.Instance.IsOpen)
                {                    
                    string appId = SimpleStorage.EditGroup("NorreNexStorage").Get("appId");
                    WebSocketWrapper.Instance.Setup(appId);
                    WebSocketWrapper.Instance.Init();
                    WebSocketWrapper.Instance.OpenFromRoot();
                }
            }
            else // scelto annulla -> avviso l'utente
            {
                // Warns again only if the socket is still down after the user cancelled.
                if (!WebSocketWrapper.Instance.IsOpen)
                {
                    await Application.Current.MainPage.DisplayAlert("Attenzione!", "La connessione al servizio non è disponibile. Verifica la connessione alla rete e riprova.", "Ok");                
                }
            }
        }
    }
}
