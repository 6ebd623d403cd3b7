using System.Resources;

namespace SingleFeeder
{
    /// <summary>
    /// Resource keys are built by joining each value's ToString() text, so renaming an enum member
    /// or a constant changes the key and the lookup then returns null.
    /// </summary>
    public static class ResourceExtensions
    {
        private const string prefExternalProgramName = "ExtProgram";
        private const string prefWithArticle = "WithArticle";
        private const string prefCategory = "Category";

        // This function returns one message from the message resources
        // It merely concatenates the first parameter, as a string, with all the rest of them, as strings
        // This is a simple way to make keys for names in resources
        public static string GetStringAdvanced(this ResourceManager mgr, params object[] names)
        {
            // string.Concat skips null elements, and ResourceManager.GetString returns null when
            // no key matches.
            return mgr.GetString(string.Concat(names));
        }

		// Functions to get names from the bookstructure data type
		public static string GetBookLabel(this DocumentTree tree)
		{
			return SharedTextResources.ResourceManager.GetStringAdvanced(tree);
		}
		public static string GetBooksLabel(this DocumentTree tree)
		{
	        // The char 's' is appended to the tree's text, so the plural key is the singular key
	        // plus "s".
	        return SharedTextResources.ResourceManager.GetStringAdvanced(tree, 's');
		}

	    public static string GetBookWithArticleLabel(this DocumentTree tree)
	    {
	        return SharedTextResources.ResourceManager.GetStringAdvanced(tree, prefWithArticle);
	    }

	    public static string GetCategoryLabel(this CategoryTree tree)
	    {
	        // The suffix makes this key differ from the book label's key for the same text.
	        return SharedTextResources.ResourceManager.GetStringAdvanced(tree, prefCategory);
	    }


        // Functions to get names from the databaseitemtype data type

	    public static string GetLabel(this DatabaseItemType itemType)
	    {
	        return SharedTextResources.ResourceManager.GetStringAdvanced(itemType);
	    }

	    public static string GetPluralLabel(this DatabaseItemType itemType)
	    {
            return SharedTextResources.ResourceManager.GetStringAdvanced(itemType, 's');
	    }
        public static string GetLabelWithArticle(this DatabaseItemType itemType)
        {
            return SharedTextResources.ResourceManager.GetStringAdvanced(itemType, prefWithArticle);
        }


	    // Functions to get the name of an external program opening a certain filetype

	    public static string GetExternalProgramName( this DocumentType documentType ) 
		{
            // Here the prefix comes first, so these keys start with "ExtProgram" and then the
            // document type.
            return SharedTextResources.ResourceManager.GetString(prefExternalProgramName + documentType);
	    }
	}
}
