using System;
using System.IO;
using AppStore.config;
using QRCoder;

namespace AppStore.Helpers
{
    public static class IPAndQRCode
    {
        /// <summary>
        /// Writes a PNG QR code of the phone page's address, with the websocket id and the salted
        /// token as query parameters, into dirPath and returns the file's path. Each call writes a
        /// new file, so a window still showing the last one does not block it.
        /// </summary>
        public static string GenerateQRCode(string dirPath, string id, string token)
        {
            var content = $"{Config.websocket_html_base_url}?id={Uri.EscapeDataString(id)}&token={Uri.EscapeDataString(token)}";
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(content, QRCodeGenerator.ECCLevel.Q))
            {
                var path = Path.Combine(dirPath, $"qrcode_{Guid.NewGuid():N}.png");
                File.WriteAllBytes(path, new PngByteQRCode(data).GetGraphic(10));
                return path;
            }
        }
    }
}
