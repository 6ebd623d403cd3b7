using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SingleFeeder;

namespace FrameMakerFilter
{
    /// <summary>
    /// Stores the inset data of the converter in the database.
    /// </summary>
    public partial class MIFXmlConverter
    {
        /// <summary>
        /// Adds every inset this converter read to the FrameMaker document; the ids in
        /// retainInsetIds are stored already and are left out.
        /// </summary>
        public void CreateInsetDataInDb(int framemakerDocumentId, List<string> retainInsetIds = null)
        {
            IDatabaseCommands dbManager = SF_Resolver.Resolve<IDatabaseCommands>();
            foreach (string id in insetConverter.InsetIds)
            {
                if (retainInsetIds != null && retainInsetIds.Contains(id))
                {
                    continue;
                }
                string data = string.Join("\n", insetConverter.GetInsetLines(id).ToArray());
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(data)))
                {
                    dbManager.AddFramemakerInset(id, insetConverter.GetInsetType(id), framemakerDocumentId, stream);
                }
            }
        }
    }
}

namespace SingleFeeder
{
    public partial class MIFInsetConverter
    {
        /// <summary>
        /// The facet lines of an inset stored in the database (a document loaded from there).
        /// </summary>
        partial void LoadInsetLines(string id, ref List<string> lines)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                if (SF_Resolver.Resolve<IDatabaseCommands>().GetFramemakerInsetData(id, stream) && stream.Length > 0)
                {
                    lines = Encoding.UTF8.GetString(stream.ToArray()).Split('\n').Select(line => line.TrimEnd('\r')).ToList();
                }
            }
        }
    }
}
