/*
 * Builds one static table that maps RTF control words, without the backslash, to handlers that
 * receive the word's group node, the tag itself, the running parse state and the target document.
 * Character words such as b, fs, cf and up change the font, brush, effects or offset kept in the
 * state. The "~", u, par, tab and mcembed words append elements to state.Elements, and paragraph
 * words write to state.LastParagraphDelemitter, which par replaces with a new delimiter. The
 * colortbl, fonttbl, listtable and listoverride words read their whole group into the state's
 * color and font tables or the document's list table, and return false. The ls and par words share
 * the static _currentListID, and f and cf only find entries that the table words stored earlier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;

using Pelvira.Text;
using Renlelia.GUI;

namespace Renlelia
{
	public partial class RichEdit : System.Windows.Forms.UserControl
	  {
	    public sealed partial class Document
	    {
		/// <summary>
		/// Fills the shared processors dictionary once per type; handlers such as ul and "*" look
		/// entries up in it at call time.
		/// </summary>
		static Document()
		{
		processors = new Dictionary<string, tagProcessor>() {
		//-------------------------
		// Групповые теги
		//--------------------------
		    {"rtf", (Pelvira.Text.RTF.Node c, Pelvira.Text.RTF.Tag e, RichEdit._State f, RichEdit.Document g) => { 
			// The rtf and charset words (ansi, mac, pc, pca, ansicpg) change nothing and return
			// true; stylesheet, info, pict and listtext return false without reading their groups.
			return true; } } /* rtf */,
		    {"ansicpg", (Pelvira.Text.RTF.Node c, Pelvira.Text.RTF.Tag e, RichEdit._State f, RichEdit.Document g) => { return true; } },
		    {"ansi", (Pelvira.Text.RTF.Node c, Pelvira.Text.RTF.Tag e, RichEdit._State f, RichEdit.Document g) => { return true; } } /* ansi */,
		    {"mac", (Pelvira.Text.RTF.Node c, Pelvira.Text.RTF.Tag e, RichEdit._State f, RichEdit.Document g) => { return true; } } /* mac */,
		    {"pc", (Pelvira.Text.RTF.Node c, Pelvira.Text.RTF.Tag e, RichEdit._State f, RichEdit.Document g) => { return true; } }/* pc */,
		    {"pca", (Pelvira.Text.RTF.Node c, Pelvira.Text.RTF.Tag e, RichEdit._State f, RichEdit.Document g) => { return true; } }/* pca */,
		    {"stylesheet", (Pelvira.Text.RTF.Node c, Pelvira.Text.RTF.Tag e, RichEdit._State f, RichEdit.Document g) => 
		    { return false; } /* stylesheet */},
		    {"info", (Pelvira.Text.RTF.Node c, Pelvira.Text.RTF.Tag e, RichEdit._State f, RichEdit.Document g) => { return false; } /* info */},
		    {"pict", (Pelvira.Text.RTF.Node c, Pelvira.Text.RTF.Tag e, RichEdit._State f, RichEdit.Document g) => { return false; } /* pict */},
		    {"listtext", (Pelvira.Text.RTF.Node c, Pelvira.Text.RTF.Tag e, RichEdit._State f, RichEdit.Document g) => { return false; } /* listtext */},

		    {"~", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag t, RichEdit._State state,  RichEdit.Document p)=> { // Неразрывный пробел 
			// The non-breaking space becomes its own PrintText that carries a snapshot of the
			// current font, visibility, offset, brush and effects.
			RichEdit.PrintText c = new RichEdit.PrintText(p) { Text = "\u00A0" };
			c.TextProperties.Font = state.CurrentFont;
			c.TextProperties.IsVisible = state.Visible;
			c.TextProperties.Offset = state.Offset;
			c.TextProperties.Brush = state.Brush;
			c.TextProperties.FontEffects = state.Effects;
			state.Elements.Add(c);	
			return true;
			} },
		    {"v", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> { // Скрытый текст
				// A bare \v hides the text that follows; any non-empty parameter, "0" or
				// otherwise, makes it visible again.
				state.Visible = !string.IsNullOrEmpty(tag.StringParameter);
				return true;
			} },
		    {"par", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> { // Начало нового абзаца
			// Position of this \par within its own node. If the tag is not found (-1), the list-id
			// block below is skipped and the delimiter keeps whatever list id it was created with.
			int pos = node.Fragments.IndexOf(tag);

			// The new delimiter receives the previous one and becomes the target of every later
			// paragraph word (pard, li, fi, ilvl, ls, sl, sa, sb, q*, mcheader) until the next
			// \par.
			state.LastParagraphDelemitter = new ParagraphDelimiter(p, state.LastParagraphDelemitter);
			state.LastParagraphDelemitter.TextProperties.Brush	   = state.Brush;
			state.LastParagraphDelemitter.TextProperties.FontEffects = state.Effects;

			// Fragments[pos + 1] is read only where it exists; a \par that is the last fragment of
			// its node gets list id 0.
			if (node.Fragments.Count > pos && pos > -1) {
				// Только в текущем заходе на разбор подобного кода нашелся такой прикол:
				// {
				// {\plain\f0\fs22{\listtext ...
				// неизвестно почему, но в \}) } пере \par вставилось два node-а
				// solution: \listtext должен находиться не далее 1-го фрагмента после \par
				if (node.Fragments.Count > pos + 2 && !(node.Fragments[pos + 1] is Pelvira.Text.RTF.Node))
					if (node.Fragments[pos + 2] is Pelvira.Text.RTF.Node)
						pos = pos + 1;
				
				// Example: with fragments [\par, Plain, Node], pos moves from 0 to 1, so the Node
				// at index 2 is the one checked for \listtext.
				if (node.Fragments.Count > pos + 1 && node.Fragments[pos + 1] is Pelvira.Text.RTF.Node) {
					var n1 = node.Fragments[pos + 1] as Pelvira.Text.RTF.Node;
					if (n1.Fragments.Count > 0) {
						// Only direct Tag children named listtext count. Where one exists, the
						// paragraph takes the id from the most recent \ls, and otherwise 0. Where
						// never returns null, so only the Any test decides.
						var n2 = n1.Fragments.OfType<Pelvira.Text.RTF.Tag>().Where(x => x.Name == "listtext");						
						if (n2 == null || n2.Any() == false)
							state.LastParagraphDelemitter.Properties.ListDescriptorID = 0;
						else
							state.LastParagraphDelemitter.Properties.ListDescriptorID = _currentListID;
					}
					else
						state.LastParagraphDelemitter.Properties.ListDescriptorID = 0;
				}
				else {
					state.LastParagraphDelemitter.Properties.ListDescriptorID = 0;
				}
			}
			// The delimiter goes in first, then an empty PrintText that opens the next run with
			// the current visibility, offset, brush and effects. Because it directly follows a
			// ParagraphDelimiter, mcembed will not remove it.
			state.Elements.Add(state.LastParagraphDelemitter);

			var c = new RichEdit.PrintText(p);
			c.TextProperties.IsVisible = state.Visible;
			c.TextProperties.Offset = state.Offset;
			c.TextProperties.Brush = state.Brush;
			c.TextProperties.FontEffects = state.Effects;
			state.Elements.Add(c);			
			return true;
			} },
		    {"pard", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> { // сбрасывается все форматирование 
			// Clears both indents in the state and on the current delimiter and drops all effects;
			// alignment, spacing and the font are left as they are. Unlike li and fi, this handler
			// does not check LastParagraphDelemitter for null.
			state.FirstLineIndent = 0.0f;
			state.LineIndent = 0.0f;
			state.LastParagraphDelemitter.Properties.FirstLineIndent = 0.0f;
			state.LastParagraphDelemitter.Properties.LineIndent = 0.0f;
			state.Effects = Effects.None;
			return true;
			} },

		// -----------------------------
		// Символьные теги
		// -----------------------------
		    {"b", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> { //Bold
			// Cloning first matters because f assigns FontTable entries by reference. Without the
			// clone, turning on bold would also change the stored font entry and every later \f
			// that selects it.
			state.FontDescriptor = state.FontDescriptor.Clone() as Renlelia.GUI.FontDescriptor;
			// A bare \b sets bold, and any parameter, such as \b0, clears it.
			if (string.IsNullOrEmpty(tag.StringParameter))
				state.FontDescriptor.Style |= System.Drawing.FontStyle.Bold;
			else
				state.FontDescriptor.Style &= ~System.Drawing.FontStyle.Bold;
			return true; } },
		    {"i", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> { // Italic
			state.FontDescriptor = state.FontDescriptor.Clone() as Renlelia.GUI.FontDescriptor;
			if (string.IsNullOrEmpty(tag.StringParameter))
				state.FontDescriptor.Style |= System.Drawing.FontStyle.Italic;
			else
				state.FontDescriptor.Style &= ~System.Drawing.FontStyle.Italic;
			return true; } },
		    {"ulnone", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> { // Underline none 
			// Underline is removed on a fresh copy for the same reason as in b and i.
			state.FontDescriptor = state.FontDescriptor.Clone() as Renlelia.GUI.FontDescriptor;
			state.FontDescriptor.Style &= ~System.Drawing.FontStyle.Underline;
			return true; } },
		    {"ul", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> { // Underline 
			state.FontDescriptor = state.FontDescriptor.Clone() as Renlelia.GUI.FontDescriptor;
			// Only an empty-string parameter turns underline on; any other value, null included,
			// goes through the ulnone entry, which clones the descriptor again.
			if (tag.StringParameter != "")
				processors["ulnone"]( node, tag, state, p);
			else
				state.FontDescriptor.Style |= System.Drawing.FontStyle.Underline;
			return true; } },
		    {"fs", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> { // Font size
			state.FontDescriptor = state.FontDescriptor.Clone() as Renlelia.GUI.FontDescriptor;
			// The parameter is in half-points, so \fs22 gives a size of 11.
			state.FontDescriptor.Size = tag.Parameter * 0.5f;
		    	return true; } },
		    {"cf", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document p)=> { //Color font
			// Когда первый токен - число , то парсится только int parameter, в данном случае это: {\colortbl \red255\green255\blue255;}
			SolidBrush color = null;
			// An index missing from the color table leaves color null, and the brush becomes null.
			// Example: with a table that starts with ";", \cf0 picks the black entry stored under
			// 0.
			state.ColorTable.TryGetValue(tag.Parameter, out color);
			state.Brush = color;						
			return true;} },
		    {"f", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> { // Выбор шрифта по ключу из таблицы шрифтов
			FontDescriptor fd = null; 
			// An unknown key keeps the current descriptor. A found one is shared, not copied,
			// which is why the style handlers clone before they change it.
			if (state.FontTable.TryGetValue(tag.Parameter, out fd)) {
				state.FontDescriptor = fd;
			}
				
			return true;} },
		    {"uc", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,    RichEdit.Document p)=> { // Количество альтернативных ascii символов
			// Stores the count as given; this handler does not skip any characters itself.
			state.UnicodeAlternateLength = tag.Parameter;
			return true; } },
		    {"u", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> { // Юникодный символ (2 байта LittleEndian)
			ushort c = (ushort) tag.Parameter;
			byte[] rg = new byte[2] { (byte) (c & 255), (byte) (c >> 8) };
			string s = System.Text.Encoding.Unicode.GetString(rg);

			RichEdit.PrintText ct = new RichEdit.PrintText(p) { Text = s };
			ct.TextProperties.Font = state.CurrentFont;
			ct.TextProperties.IsVisible = state.Visible;
			ct.TextProperties.Offset = state.Offset;
			ct.TextProperties.Brush = state.Brush;
			ct.TextProperties.FontEffects = state.Effects;

			state.Elements.Add(ct);
			state.AfterU = true;
			return true; } },
		    {"plain", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> { // Reset to plain paragraph style
			// Only the font is reset to a default descriptor; brush, effects, offset and
			// visibility stay as they were.
			state.FontDescriptor = new Renlelia.GUI.FontDescriptor();
			return true; } },
		    {"li", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=>  { // Line indent
			// Twips to points: \li720 gives 36. The indent also goes onto the current delimiter
			// when there is one.
			state.LineIndent = tag.Parameter / 20.0f;
			if (state.LastParagraphDelemitter != null) {
				state.LastParagraphDelemitter.Properties.LineIndent = state.LineIndent;
			}
			return true; } },
		    {"fi", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=>  { // First Line indent
			// Negative values give a hanging first line: \fi-360 gives -18.
			state.FirstLineIndent = tag.Parameter / 20.0f;
			if (state.LastParagraphDelemitter != null) {
				state.LastParagraphDelemitter.Properties.FirstLineIndent = state.FirstLineIndent;
			}
			return true; } },
		    {"tab", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=>  { // Табуляция 
			// The tab element is added without any of the text properties the other elements get.
			state.Elements.Add(new TabElement(p));
			return true; } },
	//-------------------
	// Таблицы
	//------------------
		    {"colortbl", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> { // Корявый разбор цветов
			// \colortbl ;\red0\green0\blue255;\red255\green0\blue0;\red255\green255\blue0;\red255\green255\blue255;
			int indexColor = 0;
			// Nothing in this loop sets inToken to true.
			bool inToken = false;
			int red = 0, green = 0, blue = 0;
			// Starts at 1 to skip the leading fragment. Each Plain fragment that is exactly ";"
			// closes one entry under a 0-based index. Example: ";\red0\green0\blue255;" stores
			// black (0,0,0) at 0 and (0,0,255) at 1.
			for (int i = 1; i < node.Fragments.Count; i++) {
				if (inToken) {
					if (node.Fragments[i] is Pelvira.Text.RTF.Plain && (node.Fragments[i] as Pelvira.Text.RTF.Plain).Text == ";")
						inToken = false;
				}
				else {
				  if (node.Fragments[i] is Pelvira.Text.RTF.Tag) {
					tag = node.Fragments[i] as Pelvira.Text.RTF.Tag;
					switch (tag.Name) {
						case "red": 
							red = tag.Parameter; 
							break;
						case "green": 
							green = tag.Parameter;
							break;
						case "blue": 
							blue = tag.Parameter; 
							break;
						default: 
							// Any other tag inside an entry is ignored; the entry is still stored
							// at the next ';'.
							break;
					}
				  } else if (node.Fragments[i] is Pelvira.Text.RTF.Plain && (node.Fragments[i] as Pelvira.Text.RTF.Plain).Text == ";") { 
					// Color.FromArgb throws for components outside 0..255. A component that an
					// entry omits stays 0 because all three are reset after each entry.
					state.ColorTable[indexColor] = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(red,green, blue));
					red = 0; green = 0; blue = 0;
					indexColor++;
				  }
				}
			}
			// Returns false after reading the whole color table.
			return false; } },
		    {"fonttbl", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> { // Корявый разбор шрифтов
			// Each child Node is one font entry such as {\f1\fcharset204 Arial;}. Tags other than
			// f and fcharset are ignored, and all Plain text is joined into the name.
			for (int i = 1; i < node.Fragments.Count; i++) {
				if (node.Fragments[i] is Pelvira.Text.RTF.Node) {
					int key = -1;
					int charset = 0;
					string fontname = null;
					Pelvira.Text.RTF.Node tablebody = node.Fragments[i] as Pelvira.Text.RTF.Node;
					for (int j = 0; j < tablebody.Fragments.Count; j++) {
						// Если нода Tag - то парсим только для f (номер шрифта) и fcharset
						// Для ноды Plain - суммируем все составляющие 
						if (tablebody.Fragments[j] is Pelvira.Text.RTF.Tag) {
							var tag1 = tablebody.Fragments[j] as Pelvira.Text.RTF.Tag;
							switch (tag1.Name) {
								case "f" : key     = tag1.Parameter; break;
								case "fcharset" : charset = tag1.Parameter; break;
							}
						} else if (tablebody.Fragments[j] is Pelvira.Text.RTF.Plain) {
							fontname += (tablebody.Fragments[j] as Pelvira.Text.RTF.Plain).Text;
						}
					}
					// Drops the final character, the ";", and trims, so "Arial;" becomes "Arial".
					// An entry without \f is stored under -1, and the charset is cut to a byte, so
					// 256 becomes 0.
					state.FontTable[key] = new Renlelia.GUI.FontDescriptor() { CharSet = (int) (byte) charset ,FamilyName = (fontname ?? "").Substring(0, (fontname ?? "").Length - 1).Trim() };
					// Each font that is read also becomes the current font of the table's group,
					// so the last table entry stays in effect there until a \f or \plain.
					state.FontDescriptor = state.FontTable[key];
				}
			}

			return false; } },

		    {"listtable", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> { // список всех типов списков - скопом для документа
			// Fills one ListLevel from a \listlevel group: direct tags give the number type,
			// start, follow and indents, and child groups headed by leveltext or levelnumbers give
			// the label text.
			Action<ListLevel, Pelvira.Text.RTF.Node> ReadLevelInfo = (level, levelnode) => {
				for (int index = 0; index < levelnode.Fragments.Count; index++)
				{
					Pelvira.Text.RTF.Tag t = levelnode.Fragments[index] as Pelvira.Text.RTF.Tag;
					Pelvira.Text.RTF.Plain p1 = levelnode.Fragments[index] as Pelvira.Text.RTF.Plain;
					Pelvira.Text.RTF.Node no = levelnode.Fragments[index] as Pelvira.Text.RTF.Node;
					if (t != null)
					{
						switch (t.Name)
						{
							case "levelnfc":
								level.Mode = (NumberType)t.Parameter;
								break;
							case "levelstartat":
								level.StartIndex = t.Parameter;
								break;
							case "levelfollow":
								level.Follow = (LevelFollow)t.Parameter;
								break;
							case "fi":
								// Integer division truncates, unlike the float math in the fi and
								// li handlers: 730 twips gives 36, not 36.5.
								level.FirstLineIndent = t.Parameter / 20;
								break;
							case "li":
								level.LineIndent = t.Parameter / 20;
								break;
							default: break;
						}
					}
					else if (p1 == null && no != null && no.Fragments.Count > 0)
					{
						Pelvira.Text.RTF.Tag t1 = no.Fragments[0] as Pelvira.Text.RTF.Tag;
						if (t1 != null)
						{
							switch (t1.Name)
							{
								case "leveltext":
									// The first character's code is the text length. If it is 3,
									// the next three characters become LevelText.
									string lt = no.PlainText;
									if (lt.Length > 1)
									{
										string txt = lt.Substring(1, (int)lt[0]);
										level.LevelText = txt;
									}
									break;
								case "levelnumbers":
									string ln = no.PlainText;
									// Drops the trailing ";". Each remaining character's code is a
									// 1-based position in LevelText of a number placeholder.
									ln = ln.Substring(0, ln.Length - 1);
									if (ln.Length > 0)
									{
										System.Text.StringBuilder sb = new System.Text.StringBuilder();
										// Copies LevelText into the builder one character at a
										// time.
										sb.Length = level.LevelText.Length;
										for (int i = 0; i < level.LevelText.Length; i++)
										{
											sb[i] = level.LevelText[i];
										}

										int length = ln.Length;
										while (length-- > 0)
										{
											int charIndex = (int)ln[length] - 1;
											int code = (int)sb[charIndex];
											sb.Remove(charIndex, 1);
											sb.Insert(charIndex, "{" + code + "}");
										}
										level.LevelText = sb.ToString().Trim();

										// Теперь нужно положить постфикс, похоже, что после последней вставки {}.
										// Вычислить его просто... если взять последний символ, если он не "}", то это и есть 
										// постфикс.
										if (string.IsNullOrEmpty(level.LevelText)) {
											level.Postfix = "";
										}
										else {
											// The postfix is the last character unless it closes a
											// placeholder: "{0}." gives ".", and "{0}" gives "".
											// An empty levelnumbers group leaves Postfix
											// unchanged.
											string postfix = level.LevelText[level.LevelText.Length - 1].ToString();
											if (postfix != "}")
												level.Postfix = postfix;
											else
												level.Postfix = "";
										}
									}
									break;
								default: break;
							}
						}
					}
				}
				return;
			};

			var fragments = node.Fragments;
			// Scans the fragments after the \listtable tag; each child node that starts with \list
			// describes one list.
			for (int i = fragments.IndexOf(tag) + 1; i < fragments.Count; i++) {
				node = fragments[i]	as	Pelvira.Text.RTF.Node;
				if(node != null && node.Fragments.Count > 0 && node.Fragments[0] is Pelvira.Text.RTF.Tag && (node.Fragments[0] as Pelvira.Text.RTF.Tag).Name == "list"){
					// Head of list-node
					ListDescriptor listtable = null;
					// Counts \listlevel groups so that the n-th group fills Levels[n].
					int level = 0;
					for (int index = 0; index < node.Fragments.Count; index++) // Parse list-node
					{
						Pelvira.Text.RTF.Tag tag1 = node.Fragments[index] as Pelvira.Text.RTF.Tag;
						Pelvira.Text.RTF.Plain p1 = node.Fragments[index] as Pelvira.Text.RTF.Plain;
						Pelvira.Text.RTF.Node no = node.Fragments[index] as Pelvira.Text.RTF.Node;
						if (tag1 != null) //.. to determine a parameters of list-node
						{
							switch (tag1.Name)
							{
								// список идентификатор типа документа
								case "list":
									// The \list tag is the first fragment, so the descriptor
									// exists before listid or listtemplateid refer to it.
									listtable = new ListDescriptor();
									break;
								case "listid":
									// Overrides name a list by its list id, so that id replaces the template
									// id the list was stored under; a list without one keeps its template id.
									foreach (int key in p.listTable.Where(d => d.Value == listtable).Select(d => d.Key).ToList())
										p.listTable.Remove(key);
									goto case "listtemplateid";
								case "listtemplateid":

									// If an id is already bound to a different descriptor,
									// the whole list table stops being read at that point.
									if (p.listTable.ContainsKey(tag1.Parameter) && p.listTable[tag1.Parameter] != listtable)
										return false;
									// Example: \listtemplateid5 and then \listid9 leave the
									// descriptor only under 9. In the reverse order, nothing is
									// removed and the descriptor ends up under both 9 and 5.
									p.listTable[tag1.Parameter] = listtable;
									
									break;
								default: break;
							}
						}
						else if (p1 == null && no != null && no.Fragments.Count > 0 && ((no.Fragments[0] as Pelvira.Text.RTF.Tag).Name == "listlevel"))
						{
							ReadLevelInfo(listtable.Levels[level++], no);
						}
					}							
				}
			}
			return false; } },

		    {"ilvl", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> { 
			// Sets the nesting level on the current paragraph; there is no null check on the
			// delimiter here.
			state.LastParagraphDelemitter.Properties.ListLevel = tag.Parameter;
			return true; } },
		    {"ls", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> { 
			state.LastParagraphDelemitter.Properties.ListDescriptorID = tag.Parameter;
			// Remembered so that a later \par followed by a \listtext group takes this id.
			_currentListID    = tag.Parameter;
			return true;
		    } },
		    {"listoverridetable", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=>  { // список всех списков - скопом для документа
			// Returns true without changing anything.
			return true; } },
		    {"listoverride", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=>  { 
			// если ls == listoverride.listid, то ничего не подменяется
			int listId = 0, OverrideId = 0;
			// A missing listid or ls leaves that value at 0.
			for (int index = 0; index < node.Fragments.Count; index++) {
				Pelvira.Text.RTF.Tag t = node.Fragments[index] as Pelvira.Text.RTF.Tag;
				if(t != null) 
				{
					if(t.Name == "listid") {
						listId = t.Parameter;
					}
					if(t.Name == "ls") {
							OverrideId = t.Parameter;	
					}
				}					
			}
			// Rebinds the descriptor found under the list id to the override id. Example: with
			// {9:A, 1:B}, listid 9 and ls 1, the table becomes {1:A, n:B}, where n is a random
			// unused key in 1..0xFFFFFF.
			if(OverrideId != listId) {
					if(p.listTable.ContainsKey(listId)) {
						ListDescriptor td = null;	
						if(p.listTable.ContainsKey(OverrideId)) {
								td = p.listTable[OverrideId];
							}
							p.listTable[OverrideId] = p.listTable[listId];						
							p.listTable.Remove(listId);
							if(td != null) {
								Random r = new Random();
								int idx = 1 + r.Next(0xFFFFFF);	
								while(p.ListTable.ContainsKey(idx)) {
									idx = 1 + r.Next(0xFFFFFF);	
								}
								p.listTable.Add(idx,td);
							}
					}
					else if(p.listTable.Count > 0) { // несколько по нулям - первый "настоящий"
							// With an unknown list id, the first key in the dictionary's
							// enumeration order is moved to the override id instead.
							int key = p.listTable.Keys.First();
							p.listTable[OverrideId] = p.listTable[key];
							p.listTable.Remove(key);
					}
				}
				return false;
			} },
		    {"mcembed", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> {
			// Creates the block from this group node.
			McEmbededBlock mc = new McEmbededBlock(p, node);
			int elementsCount = state.Elements.Count; // for wordwrap purposes
			// A trailing empty PrintText is dropped unless it directly follows a
			// ParagraphDelimiter, so the empty run that \par adds stays in place.
			if (state.Elements != null && elementsCount > 0
				&& state.Elements[elementsCount - 1] is PrintText && (state.Elements[elementsCount - 1] as PrintText).Text == ""
				&& elementsCount > 1 && !(state.Elements[elementsCount - 2] is ParagraphDelimiter)
			) 
			{
				state.Elements.RemoveAt(elementsCount - 1);
			}
			
			state.Elements.Add(mc);
			// Redirects state.Elements to the block's own list, so elements produced afterwards
			// are collected inside the block.
			state.Elements = mc.Elements;
			return true;
		    } },

	// Список образуется так (есть полный вариант кода списка):
	// {\*\pn\pnlvlclean\pnlcltr{\pntxtb\'b7}{\pntxta.}}
	// Тег \pntxtb="bullet", \pntxta="number"
		    {"pntext", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state,  RichEdit.Document p)=> { 
			// pntext, pntxta and pntxtb return false, so these old-style numbering groups are not
			// turned into elements.
			return false; } },
		    {"pntxta", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document p)=> { return false; } },
		    {"pntxtb", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document p)=> { return false; } },
		    {"up", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document p)=> {
			state.Offset = tag.Parameter;
			if (tag.Parameter > 0) {
				state.Effects &= ~RichEdit.Effects.Subscript;
				state.Effects |= RichEdit.Effects.Superscript;
			}
			if (tag.Parameter == 0) {
				state.Effects &= ~(RichEdit.Effects.Subscript | RichEdit.Effects.Superscript);
			}
			return true; } },
		    {"dn", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document p)=> {
			// The offset is stored negated, so \dn6 gives -6. Otherwise this mirrors up with
			// subscript.
			state.Offset = -tag.Parameter;
			if (tag.Parameter > 0) {
				state.Effects &= ~RichEdit.Effects.Superscript;
				state.Effects |= RichEdit.Effects.Subscript;
			}
			
			if (tag.Parameter == 0) {
				state.Effects &= ~(RichEdit.Effects.Subscript | RichEdit.Effects.Superscript);
			}
			return true;} },
		    {"*", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document p)=> { 
				// Reads the control word after \* and returns whether this table has a handler for
				// it. A cast that fails here would throw.
				return processors.ContainsKey(((Pelvira.Text.RTF.Tag)node.Fragments[1]).Name);} },
		     // Опасный ключ вида {}
		     {"", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document p)=> { 
				// The entry for an empty name accepts the group and changes nothing.
				return true; } },
		    {"super", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document p)=> { 
				// Superscript and subscript exclude each other. Unlike up and dn, super, sub and
				// nosupersub leave Offset alone.
				state.Effects &= ~RichEdit.Effects.Subscript;
				state.Effects |= RichEdit.Effects.Superscript;
				return true; } },
		    {"sub", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document p)=> { 
				state.Effects &= ~RichEdit.Effects.Superscript;
				state.Effects |= RichEdit.Effects.Subscript;
				return true; } },
		    {"nosupersub", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document p)=> { 
				state.Effects &= ~(RichEdit.Effects.Subscript | RichEdit.Effects.Superscript);
				return true; } },
		     {"sl", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document p)=> { 
				// A negative value switches the current delimiter to exact spacing and flips the
				// sign stored in the tag itself.
				if (tag.Parameter < 0) {
					state.LastParagraphDelemitter.Properties.LineSpacingMult = false;
					tag.Parameter = -tag.Parameter;
				}
				// Uses the LineSpacingMult flag already on the delimiter. Because slmult only sets
				// the flag, \sl360\slmult1 computes 360/50.8 unless the flag was already true;
				// with it true, \sl360 gives 1.5.
				state.LastParagraphDelemitter.Properties.LineSpacing = (state.LastParagraphDelemitter.Properties.LineSpacingMult) ? tag.Parameter / 240.0f : tag.Parameter / 50.8f;
				return true; } },
		    {"slmult", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document p)=> { 
				state.LastParagraphDelemitter.Properties.LineSpacingMult = (tag.Parameter == 1) ? true : false;
				return true; } },
		    {"sa", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document p)=> { 
				// \sa200 gives 200/240, about 0.83; sb below uses the same scale.
				state.LastParagraphDelemitter.Properties.SpacingAfter = tag.Parameter / 240.0f;
				return true;} },	
		    {"sb", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document p)=> { 
				state.LastParagraphDelemitter.Properties.SpacingBefore = tag.Parameter / 240.0f;
				return true;} },
			
		    { "paperw", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document document) => {
				// Twips to points: \paperw11906 gives about 595.3.
				state.PaperWidth = tag.Parameter / 20.0f;
				return true;} },
		     { "viewkind", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document document) => { 
				// Compares the string parameter, so only exactly "5" selects ByWindow and any
				// other value selects ByDocument.
				string temp = tag.StringParameter;
				if (temp == "5") {
					state.WordWrapMode = RichEdit.WordWrapMode.ByWindow;
				} else {
					state.WordWrapMode = RichEdit.WordWrapMode.ByDocument;
				}
				return true; } },
		     { "qr", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document document) => { 
				// The alignment goes onto the current delimiter and into the state; ql, qc and qj
				// below do the same.
				state.LastParagraphDelemitter.Properties.HorizontalAlignment = Pelvira.Text.HorizontalAlignment.Right;
				state.HorizontalAlignment = Pelvira.Text.HorizontalAlignment.Right;
				return true; } },
		     { "ql", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document document) => { 
				state.LastParagraphDelemitter.Properties.HorizontalAlignment = Pelvira.Text.HorizontalAlignment.Left;
				state.HorizontalAlignment = Pelvira.Text.HorizontalAlignment.Left;
				return true; } },
		     { "qc", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document document) => { 
				state.LastParagraphDelemitter.Properties.HorizontalAlignment = Pelvira.Text.HorizontalAlignment.Center;
				state.HorizontalAlignment = Pelvira.Text.HorizontalAlignment.Center;
				return true; } },
		     { "qj", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document document) => { // выравнивание по ширине
				state.LastParagraphDelemitter.Properties.HorizontalAlignment = Pelvira.Text.HorizontalAlignment.Justify;
				state.HorizontalAlignment = Pelvira.Text.HorizontalAlignment.Justify;
				return true; } },
		     { "pnlvl", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document document) => { 
				// Returns true without changing anything.
				return true; } },
		     { "mcttf", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document document) => { 
				// Copies the state's FontType onto the paragraph; the tag's parameter is not used.
				state.LastParagraphDelemitter.Properties.FontType = state.FontType;
				return true; } },
		     { "mcheader", (Pelvira.Text.RTF.Node node, Pelvira.Text.RTF.Tag tag, RichEdit._State state, RichEdit.Document document) => { 
				// Parameter values other than 0, 1 and 2 change neither the state nor the
				// delimiter.
				switch (tag.Parameter) {
					case 0: state.ParType = Pelvira.Text.ParagraphType.Regular; state.LastParagraphDelemitter.Properties.Type = Pelvira.Text.ParagraphType.Regular; break;
					case 1: state.ParType = Pelvira.Text.ParagraphType.Header; state.LastParagraphDelemitter.Properties.Type = Pelvira.Text.ParagraphType.Header; break;
					case 2: state.ParType = Pelvira.Text.ParagraphType.Footer; state.LastParagraphDelemitter.Properties.Type = Pelvira.Text.ParagraphType.Footer; break;
				} return true; } },
		    };
		}
	    }
	}
}
