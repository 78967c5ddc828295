/*
 * Merges several RTF or plain strings into one by replaying each through its own RtfReader into
 * one shared RtfWriter. Before each write, the reader's current state is copied into the writer.
 * If the writer cannot open or close the document, the strings are simply joined as plain text
 * instead.
 */
namespace Pelvira.Text.Rtf
{
	using System;
	using Pelvira;
	using System.IO;

	/// <summary>
	/// RTFをテキストに変換するクラス.
	/// </summary>
	public static class RtfUtils
	{
		public static string Concat(string[] texts, RtfReaderFlags flags, RtfFormat outputFormat, RtfFeatures features)
		{
			if(texts == null)
			{
				return string.Empty;
			}

			int count = texts.Length;

			if(count == 0)
			{
				return string.Empty;
			}
			else if(count == 1)
			{
				if(string.IsNullOrEmpty(texts[0])) return string.Empty;
				else return texts[0];
			}

			RtfWriter writer = new RtfWriter(outputFormat);

			if(writer.OpenDocument())
			{
				for(int i = 0; i < count; i++)
				{
					string text = texts[i];

					if(string.IsNullOrEmpty(text)) continue;

					// Each text gets a new reader and its own bIgnoreTextFragments, so suppression
					// never carries over into the next string.
					RtfReader reader = new RtfReader(new StringReader(texts[i]) { });

					reader.Features = features;
					reader.Flags = flags;
					bool bIgnoreTextFragments = false;

					reader.ElementOccurred += delegate(Object s, RtfElementOccuredEventArgs e)
					{
						switch(e.ElementType)
						{
							case RtfElementType.Embedding:
								if(e.ElementEnd)
								{
									RtfEmbedding embedding = (RtfEmbedding)e.Data;

									// A reference always takes this branch, so its end both
									// resumes text output and writes it as a single embedding.
									// Other embeddings are rewritten whole only when EmbeddingAsIs
									// is set.
									if(((flags & RtfReaderFlags.EmbeddingAsIs) != 0) ||
										embedding is RtfEmbeddedReference)
									{
										bIgnoreTextFragments = false;
										writer.State.Set(reader.State, features);
										writer.WriteEmbedding(embedding);
									}
									else
									{
										writer.CloseEmbedding();
									}
								}
								else
								{
									writer.State.Set(reader.State, features);
									RtfEmbedding embedding = (RtfEmbedding)e.Data;

									// Text and paragraph events inside a reference are skipped
									// until the reference ends.
									if(embedding is RtfEmbeddedReference)
									{
										bIgnoreTextFragments = true;
									}
									else
									{
										writer.BeginEmbedding(e.Data as RtfEmbedding);
									}
								}
								break;
							case RtfElementType.Paragraph:
								if(!bIgnoreTextFragments)
								{
									if(e.ElementEnd)
									{
										writer.CloseCurrentParagraph();
									}
									else
									{
										writer.BeginNewParagraph();
									}
								}
								break;
						}
					};


					reader.TextFragmentOccurred += delegate(Object s, RtfTextFragmentOccurredEventArgs e)
					{
						if(!bIgnoreTextFragments)
						{
							writer.State.Set(reader.State, features);
							writer.Write(e.Text);
						}
					};

					reader.Stop += delegate(Object s, EventArgs e)
					{
						// Every reader that stops overwrites this value, so the last one wins.
						writer.FractionTextSize = reader.FractionTextSize;
					};

					reader.Start();
				}

				if(writer.CloseDocument())
				{
					// Plain Unicode is returned when nothing needed RTF control text; otherwise
					// the full RTF is returned.
					if(!writer.ContainsControlText)
					{
						return writer.UnicodeText;
					}
					else
					{
						return writer.RtfText;
					}
				}
			}

			{
				// フォールバック
				// 原因が分からないせいかたまに失敗したときの処置
				string ret = string.Empty;
				// Null entries add nothing to the result here.
				for(int i = 0; i < count; i++)
				{
					ret += texts[i];
				}

				return ret;
			}
		}

		/// <summary>
		/// Both arguments are always passed on. If one is null or empty, the other still goes
		/// through the writer and is not returned unchanged.
		/// </summary>
		public static string Concat(string text1, string text2, RtfReaderFlags flags, RtfFormat outputFormat, RtfFeatures features)
		{
			return Concat(new string[] { text1, text2 }, flags, outputFormat, features);
		}
	}
}
