/*
 * Finds and reads resources embedded in the assembly that holds ImageHelper. The static
 * constructor reads the list of resource names once.
 */
using System.IO;
using System.Linq;
using System.Reflection;

namespace ZalvoTec.Helpers
{
    public abstract class ResourceHelper
    {
        protected static readonly string[] ResourceNames;
        protected static readonly Assembly Assembly;

        static ResourceHelper()
        {
            Assembly = typeof(ImageHelper).GetTypeInfo().Assembly;
            ResourceNames = Assembly.GetManifestResourceNames();
        }

        public static Stream GetMemoryStream(string embeddedResourceName)
        {
            // Matches by case-insensitive substring and takes the first hit in manifest order, so
            // "logo" would match a resource named "Images.logo.svg". If nothing matches,
            // FileNotFoundException is thrown.
            var resourcePath = ResourceNames.FirstOrDefault(resource => resource.Contains(embeddedResourceName, System.StringComparison.InvariantCultureIgnoreCase));

            if (resourcePath != null)
            {
                return Assembly.GetManifestResourceStream(resourcePath);
            }

            throw new FileNotFoundException(embeddedResourceName);
        }

        public static string GetStreamContent(Stream stream)
        {
            // Disposing the reader also closes the stream that was passed in.
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        public static string ReadEmbeddedContent(string embeddedResourceName) =>
            GetStreamContent(GetMemoryStream(embeddedResourceName));
    }
}
