/*
 * Lets the user enter a four-character ICAO location indicator and fetch a METAR (raw or decoded)
 * or a TAF text file over FTP, then shows the result or an error in the status text. The two
 * button handlers and the Enter-key handler each validate the trimmed input and build a URI from a
 * base path, the code and ".TXT". They disable both buttons, await GoOnlineAsync and then
 * re-enable them. The checkbox handlers set a static flag that the METAR paths read to pick their
 * base path. GoOnlineAsync writes every outcome, success or failure, into tbStatus itself.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WXExplorer
{
    public sealed partial class MainWindow : Window
    {

        /// <summary>
        /// Milliseconds given to FtpWebRequest.Timeout, so ten seconds.
        /// </summary>
        private const int TIMEOUT = 10000;
        private const string TXT = ".TXT";
        private const string metarDecUri = "ftp://tgftp.nws.noaa.gov/data/observations/metar/decoded/";
        private const string metarUri = "ftp://tgftp.nws.noaa.gov/data/observations/metar/stations/";
        private const string tafUri = "ftp://tgftp.nws.noaa.gov/data/forecasts/taf/stations/";
        private const string NO_NETWORK = "Error!! No Network is available!! Please check connection.";
        private const string INVALID_ICAO = "Error!! Please enter ICAO 4-letter location indicator!!";
        private const string CONNECTION_PROBLEM = "Connection problem!!";
        private const string CONNECTING = "Connecting ... ";

        /// <summary>
        /// Static, so every MainWindow instance shares it; only the checkbox handlers set it, and
        /// it is read when a METAR URI is built.
        /// </summary>
        private static bool IsDecoded;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Nothing in this file re-enables the input box, so with no network at load the only way
        /// out is to restart.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Check for network connection & Adapter is online
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                tbStatus.Text = NO_NETWORK;
                txtBoxAD.IsEnabled = false;
                btnMETAR.IsEnabled = false;
                btnTAF.IsEnabled = false;
            }
            else
            {
                Keyboard.Focus(txtBoxAD);
                // Puts the caret after the fourth character, the end of a full code.
                txtBoxAD.CaretIndex = 4;
            }
        }

        private static bool IsValidICAO(string icaoCode)
        {
            // Anchored at both ends and case-sensitive: "EGLL" and "K1G4" pass, while "egll",
            // "EGL" and "EGLLX" fail.
            string icaoPattern = @"^[A-Z]{1}[A-Z0-9]{3}$";

            return Regex.IsMatch(icaoCode, icaoPattern);
        }
        private async void btnMETAR_Click(object sender, RoutedEventArgs e)
        {
            if (IsValidICAO(txtBoxAD.Text.Trim()))
            {
                tbStatus.Text = CONNECTING;
                // Both buttons stay disabled while the request is awaited, so no second request
                // starts from them. GoOnlineAsync catches every exception, so the re-enable lines
                // are always reached.
                btnMETAR.IsEnabled = false;
                btnTAF.IsEnabled = false;
                string uri;
                // Example: with the box unchecked, "EGLL" gives the stations path plus "EGLL.TXT";
                // with it checked, the decoded path plus "EGLL.TXT".
                if(IsDecoded)
                    uri = metarDecUri + txtBoxAD.Text.Trim() + TXT;
                else
                    uri = metarUri + txtBoxAD.Text.Trim() + TXT;

                Uri ftpUri = new Uri(uri);

                await GoOnlineAsync(ftpUri);
                btnMETAR.IsEnabled = true;
                btnTAF.IsEnabled = true;
            }
            else
                tbStatus.Text = INVALID_ICAO;
        }

        private async void btnTAF_Click(object sender, RoutedEventArgs e)
        {
            if (IsValidICAO(txtBoxAD.Text.Trim()))
            {
                tbStatus.Text = CONNECTING;
                btnMETAR.IsEnabled = false;
                btnTAF.IsEnabled = false;
                
                // TAFs come from one path only, and the decoded flag plays no part.
                Uri ftpUri = new Uri(tafUri + txtBoxAD.Text.Trim() + TXT);
                await GoOnlineAsync(ftpUri);
                btnMETAR.IsEnabled = true;
                btnTAF.IsEnabled = true;
            }
            else
                tbStatus.Text = INVALID_ICAO;
        }

        private async Task GoOnlineAsync(Uri uri)
        {
            try
            {
                FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(uri);
                // With a null proxy the request goes out directly, and in passive mode the client
                // opens the data connection.
                ftpRequest.Proxy = null;
                ftpRequest.Timeout = TIMEOUT;
                ftpRequest.UsePassive = true;
                ftpRequest.Method = WebRequestMethods.Ftp.DownloadFile;

                // Awaiting here keeps the UI thread free, and WPF resumes on that thread, so
                // tbStatus can be set afterwards.
                WebResponse response = await ftpRequest.GetResponseAsync();

                using (FtpWebResponse ftpResponse = (FtpWebResponse)response)
                {
                    // Only a reported length of 1 to 599 bytes is read. Zero, a negative unknown
                    // length, or 600 and above are all reported as no data for the code.
                    if (ftpResponse.ContentLength > 0 && ftpResponse.ContentLength < 600)
                    {
                        Stream receivingStream = ftpResponse.GetResponseStream();

                        if (receivingStream != null)
                        {
                            using (StreamReader sr = new StreamReader(receivingStream))
                            {
                                tbStatus.Text = await sr.ReadToEndAsync();
                            }
                        }
                        else
                            tbStatus.Text = "No response from the server!!";
                    }
                    else
                        tbStatus.Text = "No data for " + txtBoxAD.Text + " were found.";
                }
            }
            catch (WebException webEx)
            {
                // FTP errors such as a missing file or a timeout arrive as WebException and get
                // the connection prefix.
                tbStatus.Text = CONNECTION_PROBLEM + Environment.NewLine + webEx.Message;
            }
            catch (IOException ioExc)
            {
                tbStatus.Text = ioExc.Message;
            }
            catch (InvalidOperationException invOperEx)
            {
                tbStatus.Text = invOperEx.Message;
            }
            catch (Exception ex)
            {
                tbStatus.Text = ex.Message;
            }
        }


        /// <summary>
        /// DragMove lets the borderless window be dragged from this element, and throws unless the
        /// left button is down.
        /// </summary>
        private void WmlbDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void cbDecoded_Checked(object sender, RoutedEventArgs e)
        {
            IsDecoded = true;
        }

        private void cbDecoded_Unchecked(object sender, RoutedEventArgs e)
        {
            IsDecoded = false;
        }

        /// <summary>
        /// Repeats the METAR button path on Return, so Enter always fetches a METAR, never a TAF;
        /// other keys are ignored.
        /// </summary>
        private async void btnMETAR_ENTER(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (IsValidICAO(txtBoxAD.Text.Trim()))
                {
                    tbStatus.Text = CONNECTING;
                    btnMETAR.IsEnabled = false;
                    btnTAF.IsEnabled = false;
                    string uri;
                    if (IsDecoded)
                        uri = metarDecUri + txtBoxAD.Text.Trim() + TXT;
                    else
                        uri = metarUri + txtBoxAD.Text.Trim() + TXT;

                    Uri ftpUri = new Uri(uri);

                    await GoOnlineAsync(ftpUri);
                    btnMETAR.IsEnabled = true;
                    btnTAF.IsEnabled = true;
                }
                else
                    tbStatus.Text = INVALID_ICAO;
            }
        }

        private void btnX_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application rather than only closing this window.
            Application.Current.Shutdown();
        }

        private void btnL_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
    }
}
