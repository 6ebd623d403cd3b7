/*
 * Turns a picture set id into a tag string made of the id, a semicolon and a sanitized name, and
 * parses the id back out of such a tag. Names come from a static lookup delegate that must be
 * registered before the first tag is built. Each helper instance loads and caches the id-to-name
 * map on first use.
 */
namespace SingleFeeder
{
    /// <summary>
    /// Pairs an object with corrected text and a span given by Index and Length.
    /// </summary>
    public class TextCorrectionWrapper<T>
    {
          public T TextObject { get; set; }
          public string CorrectedText{ get; set; }
          public int Index { get; set; }
          public int Length { get; set; }
    }

    public class PictureTranslationHelper
    {
        public delegate System.Collections.Generic.Dictionary<int, string> GetAllPictureSetIdsAndNamesDelegate();

        private char seperator = ';';

        private System.Collections.Generic.Dictionary<int, string> pictureIdsAndNames;

        /// <summary>
        /// Static and shared by all instances, so one registration serves every helper.
        /// </summary>
        private static GetAllPictureSetIdsAndNamesDelegate getAllPictureSetIdsAndNames;

        /// <summary>
        /// Matches runs of anything other than word characters, which also strips the separator
        /// from names.
        /// </summary>
        private static System.Text.RegularExpressions.Regex regexUnsafeCharacters = new System.Text.RegularExpressions.Regex(@"[^\w_]+", System.Text.RegularExpressions.RegexOptions.Compiled);

        private void Init()
        {
            this.pictureIdsAndNames = getAllPictureSetIdsAndNames();
        }

        public static void SetDatabaseDelegates(GetAllPictureSetIdsAndNamesDelegate getAllPictureSetIdsAndNames)
        {
            PictureTranslationHelper.getAllPictureSetIdsAndNames = getAllPictureSetIdsAndNames;
        }

        public string GetPictureTagData(int pictureSetId)
        {
            // Loads once per instance, so later database changes are not seen by this instance.
            if (this.pictureIdsAndNames == null)
            {
                this.Init();
            }

            string pictureName;
            if (this.pictureIdsAndNames.ContainsKey(pictureSetId))
            {
                pictureName = this.pictureIdsAndNames[pictureSetId];
            }
            else
            {
                pictureName = "not_found";
            }

            pictureName = this.GetSafePictureName(pictureName);
            // For example, id 7 named "Red Car!" gives "7;Red_Car_".
            return string.Concat(pictureSetId, this.seperator, pictureName);
        }

        private string GetSafePictureName(string pictureName)
        {
            // Each unsafe run becomes the same number of underscores, so the name keeps its
            // length.
            return regexUnsafeCharacters.Replace(pictureName, match => string.Empty.PadLeft(match.Length, '_'));
        }

        public bool ExtractPictureIdFromTagData(string tagData, out int pictureSetId)
        {
            if (!string.IsNullOrEmpty(tagData))
            {
                string[] data = tagData.Split(this.seperator);
                // Exactly two parts are required; a sanitized name holds no separator, so a valid
                // tag always splits into two.
                if ((data.Length == 2) && int.TryParse(data[0], out pictureSetId))
                {
                    return true;
                }
            }
            
            pictureSetId = -1;
            return false;
        }

    }
}
