using System.Globalization;
using System.Text;
using Pelvira.DatabaseServices;
using Pelvira.Text.RTF;

namespace Pelvira.Text
{
  /// <summary>
  /// A rich text (RTF) built piece by piece, as the texts of notes and tables: plain text, a
  /// fraction (the upper text over the lower), and references to a property of another object
  /// (McEmbed fields, kept by the object that shows the text as its references).
  /// </summary>
  public class RichText
  {
    private readonly StringBuilder m_text;

    public RichText()
      : this(string.Empty)
    {
    }

    /// <summary>A text that begins with the given rich (or plain) text.</summary>
    public RichText(string text)
    {
      m_text = new StringBuilder(text ?? string.Empty);
    }

    /// <summary>The rich text built so far.</summary>
    public string SourceText
    {
      get { return m_text.ToString(); }
    }

    /// <summary>Adds plain text (the braces and backslashes of RTF escaped).</summary>
    public void AppendText(string text)
    {
      m_text.Append(Escape(text));
    }

    /// <summary>Adds a fraction, the upper text raised over the lower one; gives the text built so far.</summary>
    public string AddDivision(string upper, string lower, bool withLine)
    {
      m_text.Append("{\\super ").Append(Escape(upper)).Append('}');
      m_text.Append(withLine ? "/" : " ");
      m_text.Append("{\\sub ").Append(Escape(lower)).Append('}');
      return SourceText;
    }

    /// <summary>
    /// Adds the value of a property of the source object as a reference field, makes the target
    /// object keep the reference (so that its property follows the source's) and gives the
    /// target's property the text.
    /// </summary>
    public bool InsertReference(McObject source, string sourceProperty, string targetProperty, McObject target)
    {
      McDbEntity targetEntity = DbEntityOf(target);
      if (source == null || targetEntity == null || source.ID.IsNull)
        return false;
      uint id;
      ReferenceInfo reference = new ReferenceInfo(source.ID, sourceProperty, ReferenceInfo.PropertyType.Object, targetProperty);
      if (!targetEntity.AddReference(reference, out id))
        return false;
      McEmbed embed = new McEmbed();
      embed.Type = "ref";
      embed.Fields["obj"] = source.ID.ToString();
      embed.Fields["id"] = id.ToString(CultureInfo.InvariantCulture);
      embed.Value = Escape(System.Convert.ToString(PropertyValue(source, sourceProperty), CultureInfo.CurrentCulture));
      m_text.Append(embed);
      targetEntity.ObjectProperties[targetProperty] = SourceText;
      return true;
    }

    private static object PropertyValue(McObject source, string name)
    {
      IMcDynamicProperties properties = source as IMcDynamicProperties;
      McDynamicProperty property = properties == null ? null : properties.GetProperty(name);
      McDbEntity entity = DbEntityOf(source);
      return property != null ? property.GetValue() : entity == null ? "" : entity.ObjectProperties.GetValueEx(name, "");
    }

    private static McDbEntity DbEntityOf(McObject obj)
    {
      McEntity entity = obj as McEntity;
      return entity != null ? entity.DbEntity : obj as McDbEntity;
    }

    private static string Escape(string text)
    {
      return (text ?? string.Empty).Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}");
    }
  }
}
