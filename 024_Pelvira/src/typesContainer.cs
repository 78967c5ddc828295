/*
 * Loads the RichText and Node types from renlelia.dll on first request and caches them in static
 * fields; CreateRichText instantiates a given type as IRichText.
 */
using System;
using System.Threading.Tasks;

internal static class typesContainer
{
    static System.Type rtfpType;

    public static System.Type RichTextType
    {
        get
        {
            if (rtfpType == null)
            {
                // Creates a throwaway instance only to read its runtime type; Unwrap takes the
                // object out of the returned handle.
                rtfpType = Activator.CreateInstance("renlelia.dll", "Pelvira.Text.RichText").Unwrap().GetType();
            }

            return rtfpType;
        }
    }

    static System.Type rtfNodeType;

    public static System.Type RTFNodeType
    {
        get
        {
            if (rtfNodeType == null)
            {
                rtfNodeType = Activator.CreateInstance("renlelia.dll", "Pelvira.Text.Node").Unwrap().GetType();
            }

            return rtfNodeType;
        }
    }

    public static Pelvira.Interacts.IRichText CreateRichText(Type type)
    {
        // Returns null when the created object does not implement IRichText.
        return Activator.CreateInstance(type) as Pelvira.Interacts.IRichText;
    }


}
