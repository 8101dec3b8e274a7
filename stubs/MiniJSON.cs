// Stand-in for MiniJSON (a small JSON library): Serialize hands on to System.Text.Json; not MiniJSON's code.
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        static readonly JsonSerializerOptions ms_options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string Serialize(object obj)
        {
            return JsonSerializer.Serialize(obj, ms_options);
        }
    }
}
