namespace SingleFeeder
{
    /// <summary>
    /// A text inset read as a module (child document): its file name, whether it is a valid
    /// module and the module id, from the inset to its end element.
    /// </summary>
    public class MIFModuleWrapper : IMIFString
    {
        private string fileName;
        private MIFTextInsetEnd textInsetEnd;

        public MIFModuleWrapper(string fileName, bool isValidModule, int moduleId, MIFTextInset textInset)
        {
            this.fileName = fileName;
            IsValidModule = isValidModule;
            ModuleId = moduleId;
            TextInset = textInset;
        }

        public int ModuleId { get; private set; }
        public MIFTextInset TextInset { get; private set; }
        public bool IsValidModule { get; private set; }

        /// <summary>
        /// Closes the module range; the end element takes the module id. Without an end element the
        /// module is not valid.
        /// </summary>
        public void SetEnd(MIFTextInsetEnd textInsetEnd)
        {
            this.textInsetEnd = textInsetEnd;
            if (textInsetEnd == null)
            {
                IsValidModule = false;
            }
            else if (IsValidModule)
            {
                textInsetEnd.ModuleId = ModuleId;
            }
        }

        /// <summary>
        /// Takes the module id back from the inset and its end element (-1: no module).
        /// </summary>
        public void Remove()
        {
            System.Console.WriteLine("MIFModuleWrapper.Remove: '{0}' is no module", fileName);
            TextInset.ModuleId = -1;
            if (textInsetEnd != null)
            {
                textInsetEnd.ModuleId = -1;
            }
        }
    }
}
