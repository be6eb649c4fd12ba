/*
 * Tests media analysis on a generated WAV file and the image download queue against a local HTTP
 * server. WriteSilentWav produces audio with a known rate, channel count and length, so
 * AnalyzeConverter's duration, bitrate and stream figures can be checked exactly. The download
 * test starts LoopbackServer, queues two images under one name and waits on a countdown and on the
 * queue status. Temporary files and folders are removed in finally blocks.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MovieMan.Model;
using MovieMan.Model.Updater;
using MovieMan.Updater.Analyze;
using Xunit;

namespace MovieMan.Tests
{
    /// <summary>J35 analysis and J34 artwork queue. The web search workers need UpdateItem, which reads ProgramSettings and so does not load under Mono.</summary>
    public class MediaUpdaterTests
    {
        [Fact]
        public void AnalyzeReadsDurationBitrateAndAudioStreamOfAWav()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
            // 44100 Hz, 2 channels, 2 seconds of 16-bit silence: 44100 × 2 × 2 × 2 = 352800 data
            // bytes.
            WriteSilentWav(path, 44100, 2, 2);
            try
            {
                var file = new MediaFile(path);
                new AnalyzeConverter(file).Convert();

                Assert.Equal(2000, file.Duration.TotalMilliseconds, 0);
                // PCM bitrate is 44100 × 2 channels × 16 bits = 1411200 bit/s, and the range
                // leaves room for the header bytes.
                Assert.InRange(file.Bitrate, 1411200, 1412000);
                AudioStream audio = Assert.Single(file.AudioStreams);
                Assert.Equal("PCM", audio.Codec);
                Assert.Equal(44100, audio.SamplingRate);
                // Two channels come back as two front speakers.
                Assert.Equal(2, audio.Quality.FrontSpeakers);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void DownloadQueueSavesImagesOfOneNameSideBySideAndCallsBackWithTheirPaths()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var saved = new ConcurrentBag<string>();
            var allSaved = new CountdownEvent(2);
            // The server answers each request with its own URL path as the body, so each saved
            // file's content names the URL it came from.
            using (var server = new LoopbackServer(request => Encoding.ASCII.GetBytes(request.Url.AbsolutePath)))
            {
                // Both images share the folder and the name "Alien". The content check below shows
                // they were saved as two separate files.
                ImageDownloadQueue.Queue.AddImageToDownload(server.Url + "t/p/w500/a.jpg", folder, "Alien", p => { saved.Add(p); allSaved.Signal(); });
                ImageDownloadQueue.Queue.AddImageToDownload(server.Url + "t/p/w500/b.jpg", folder, "Alien", p => { saved.Add(p); allSaved.Signal(); });
                ImageDownloadQueue.Queue.BeginQueueProcessing();
                Assert.True(allSaved.Wait(TimeSpan.FromSeconds(20)));
                // Both callbacks can arrive before the queue reports completion, so the status
                // text is also polled for up to 20 seconds.
                Assert.True(SpinWait.SpinUntil(() => ImageDownloadQueue.Queue.DownloadStatus == "Image download completed.", 20000));
            }
            try
            {
                var contents = saved.Select(p => File.ReadAllText(p)).OrderBy(x => x).ToList();
                Assert.Equal(new[] { "/t/p/w500/a.jpg", "/t/p/w500/b.jpg" }, contents);
                Assert.All(saved, p => Assert.Equal(folder, Path.GetDirectoryName(p)));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private static void WriteSilentWav(string path, int sampleRate, short channels, int seconds)
        {
            // Each sample is 16-bit, so 2 bytes per channel per sample.
            int dataLength = sampleRate * channels * 2 * seconds;
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size counts everything after this field: 4 bytes "WAVE", 24 bytes of
                // fmt chunk and 8 bytes of data header make 36, plus the data.
                writer.Write(36 + dataLength);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                // fmt chunk length 16, then format tag 1, which is PCM.
                writer.Write(16);
                writer.Write((short)1);
                writer.Write(channels);
                writer.Write(sampleRate);
                // Byte rate 44100 × 2 × 2 = 176400 and block align 4 for the values used above.
                writer.Write(sampleRate * channels * 2);
                writer.Write((short)(channels * 2));
                writer.Write((short)16);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(dataLength);
                writer.Write(new byte[dataLength]);
            }
        }

        /// <summary>Answers every request on 127.0.0.1 with the body the function gives.</summary>
        private sealed class LoopbackServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            public LoopbackServer(Func<HttpListenerRequest, byte[]> respond)
            {
                // Binding to port 0 makes the OS pick a free port. The probe is stopped so
                // HttpListener can take that port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
                probe.Stop();
                listener.Prefixes.Add(Url);
                listener.Start();
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        // Once Dispose closes the listener, GetContext throws, and the loop ends
                        // quietly.
                        try { context = listener.GetContext(); }
                        catch (HttpListenerException) { return; }
                        catch (ObjectDisposedException) { return; }
                        byte[] body = respond(context.Request);
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });
            }

            public string Url { get; private set; }

            public void Dispose()
            {
                listener.Close();
            }
        }
    }
}
