using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    /// <summary>
    /// Base of the image manager (SFImageManager) that the document containers hand to their
    /// picture converters; the database comes from the derived class.
    /// </summary>
    public abstract class SFImageManagerBase
    {
        protected abstract IDatabaseCommands GetDbManager();

        /// <summary>
        /// Links the picture sets to the document; sets already linked are left as they are.
        /// </summary>
        public void AddPictureSetsToBook(int documentId, IEnumerable<int> pictureSetIds)
        {
            IDatabaseCommands dbManager = GetDbManager();
            dbManager.PrepareAddPictureSetsToADocument(documentId, pictureSetIds.ToList());
            dbManager.RunPreparedCommandScript();
        }
    }
}
