using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

namespace Renlelia.TableToDocsShapers
{
    /// <summary>
    /// Word-backed report. _headersText and _paragrafsTexts keep the exact text inserted for each
    /// item, in insertion order, because deletion works by finding that text again in the document.
    /// </summary>
    class MSWordConstructionReport : IConstructionReport
    {
        /// <summary>
        /// Object of the constructed document.
        /// </summary>
        Microsoft.Office.Interop.Word._Document _docSource;
        /// <summary>
        /// Application object of the constructed document.
        /// </summary>
        Microsoft.Office.Interop.Word._Application _appSource;

        /// <summary>
        /// Template of the constructed document.
        /// </summary>
        Microsoft.Office.Interop.Word._Document _templateSource;
        /// <summary>
        /// Template-file name of the constructed document.
        /// </summary>
        String _templateFileName;

        /// <summary>
        /// List of headers`s texts.
        /// </summary>
        List<String> _headersText;
        /// <summary>
        /// List of paragraf`s texts.
        /// </summary>
        List<String> _paragrafsTexts;

        /// <summary>
        /// To work with MSWord Object-model it is usual thing.
        /// </summary>
        Object _missingObj = System.Reflection.Missing.Value;
        /// <summary>
        /// Passed by reference to Close, so the document closes without saving changes.
        /// </summary>
        Object _trueObj = true;
        Object _falseObj = false;

        /// <summary>
        /// This constructor initialize the report without template.
        /// </summary>
        public MSWordConstructionReport()
        {
            // An empty template name makes GetTemplate return null, so the report gets the
            // built-in formatting instead.
            if (Initialize("") == false)
            {
                throw new ReportInitializationException();
            }
        }

        /// <summary>
        /// This constructor initialize the report with template-file.
        /// </summary>
        /// <param name="templateFileName">
        /// Template file name.(.doc)
        /// </param>
        public MSWordConstructionReport(String templateFileName)
        {
            if (Initialize(templateFileName) == false)
            {
                throw new ReportInitializationException();
            }
        }

        /// <summary>
        /// Opens the new template if the target file is not the same as already openned template-file.
        /// </summary>
        /// <param name="templateFileName">
        /// Template file name.(.doc)
        /// </param>
        /// <returns>
        /// Returns open template`s object if success. Otherwise - return null.
        /// </returns>
        private Microsoft.Office.Interop.Word._Document RefreshTemplate(String templateFileName)
        {
            // Reuses the open template only if the name matches and it is still open. Show and
            // CloseReport close it but leave the name, so the next call opens it again.
            if ((_templateFileName == templateFileName) && (_templateSource != null))
            {
                return _templateSource;
            }

            // A failed open sets _templateSource to null but leaves _templateFileName unchanged.
            _templateSource = OpenDocFile(ref _appSource, templateFileName);
            if (_templateSource != null)
            {
                _templateFileName = templateFileName;
            }
            return _templateSource;
        }

        /// <summary>
        /// This function reset formating of the target range to standart-predefine.
        /// </summary>
        /// <param name="wordParagraf">
        /// The target paragraf.
        /// </param>
        /// <returns>
        /// Returns the reformatted paragraf if success. Otherwise - return null.
        /// </returns>
        private Microsoft.Office.Interop.Word.Paragraph MakeStandartParagrafFormat(Microsoft.Office.Interop.Word.Paragraph wordParagraf)
        {
            if (wordParagraf == null)
            {
                return null;
            }

            wordParagraf.Range.Font.Name = "Times New Roman";
            wordParagraf.Range.Font.Size = 10;
            wordParagraf.Range.Font.Bold = 0;
            wordParagraf.Range.Font.Color = Microsoft.Office.Interop.Word.WdColor.wdColorBlack;
            wordParagraf.Range.Font.Italic = 0;
            wordParagraf.Range.Font.Underline = Microsoft.Office.Interop.Word.WdUnderline.wdUnderlineNone;
            // Clears the paragraph's text, so the text is placed only after this call.
            wordParagraf.Range.Text = "";
            wordParagraf.Range.Paragraphs.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft;
            wordParagraf.Range.ParagraphFormat.LineSpacingRule = Microsoft.Office.Interop.Word.WdLineSpacing.wdLineSpaceSingle;

            wordParagraf.SpaceAfterAuto = 0;
            wordParagraf.SpaceBeforeAuto = 0;
            wordParagraf.SpaceAfter = 0;
            wordParagraf.SpaceBefore = 0;

            return wordParagraf;
        }

        /// <summary>
        /// This function initialize object of the report. 
        /// </summary>
        /// <param name="templateFileName">
        /// The template-file name.
        /// </param>
        /// <returns>
        /// Returns true if success. Otherwise - false.
        /// </returns>
        private Boolean Initialize(Object templateFileName)
        {
            // Every failure, including an exception from Word, is reported as false. The
            // constructors turn that false into ReportInitializationException.
            try
            {
                if (templateFileName == null)
                {
                    return false;
                }

                if ((templateFileName is String) == false)
                {
                    return false;
                }

                // Builds a new Word instance and document each time it is called. ReOpenReport
                // relies on this, so CloseReport must run first or the previous instance is left
                // open.
                _isVisible = false;

                _appSource = null;
                _appSource = new Microsoft.Office.Interop.Word.Application();

                _templateSource = null;
                // A missing or unopenable template leaves _templateSource null. That does not fail
                // initialization; the document simply gets default spacing.
                _templateSource = GetTemplate(templateFileName);
                _templateFileName = "";
                _templateFileName = (String)templateFileName;

                _docSource = null;
                _docSource = CreateDocFile(ref _appSource, _templateSource);

                _headersText = null;
                _headersText = new List<String>(0);

                _paragrafsTexts = null;
                _paragrafsTexts = new List<String>(0);

                if ((_appSource != null) && (_docSource != null) &&
                    (_headersText != null) && (_paragrafsTexts != null))
                {
                    // _isInitialized is never set to false on this path. A failed reinit therefore
                    // returns whatever value was left from before; ReOpenReport overwrites it with
                    // that result.
                    _isInitialized = true;
                }

                return _isInitialized;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// This function creates new Word-document which use of the template if it`s need.
        /// </summary>
        /// <param name="wordApp">
        /// Pointer to Word-Application object.
        /// </param>
        /// <param name="template">
        /// Template object.
        /// </param>
        /// <returns>
        /// Returns new document object if success. Otherwise - null.
        /// </returns>
        private Microsoft.Office.Interop.Word._Document CreateDocFile(ref Microsoft.Office.Interop.Word._Application wordApp, Microsoft.Office.Interop.Word._Document template)
        {
            if (wordApp == null)
            {
                return null;
            }

            Microsoft.Office.Interop.Word.Document wordDocument = null;
            try
            {
                // Missing in every argument gives a new blank document based on Word's default
                // template.
                wordDocument = wordApp.Documents.Add(ref _missingObj, ref _missingObj, ref _missingObj, ref _missingObj);
                // Without a template, all paragraph spacing is zeroed. With one, the spacing and
                // format of the template's paragraphs are copied.
                if (template == null)
                {
                    wordDocument.Paragraphs.SpaceAfterAuto = 0;
                    wordDocument.Paragraphs.SpaceBeforeAuto = 0;
                    wordDocument.Paragraphs.SpaceAfter = 0;
                    wordDocument.Paragraphs.SpaceBefore = 0;
                }
                else
                {
                    wordDocument.Paragraphs.SpaceAfterAuto = template.Paragraphs.SpaceAfterAuto;
                    wordDocument.Paragraphs.SpaceBeforeAuto = template.Paragraphs.SpaceBeforeAuto;
                    wordDocument.Paragraphs.SpaceAfter = template.Paragraphs.SpaceAfter;
                    wordDocument.Paragraphs.SpaceBefore = template.Paragraphs.SpaceBefore;
                    wordDocument.Paragraphs.Format = template.Paragraphs.Format;
                }
            }
            catch
            {
                return null;
            }
            return wordDocument;
        }

        /// <summary>
        /// This function opens Word-document by file name.
        /// </summary>
        /// <param name="wordApp">
        /// Pointer to Word-Application object.
        /// </param>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <returns>
        /// Returns the document object if success. Otherwise - null.
        /// </returns>
        private Microsoft.Office.Interop.Word._Document OpenDocFile(ref Microsoft.Office.Interop.Word._Application wordApp, String fileName)
        {
            if (wordApp == null)
            {
                return null;
            }

            if (fileName == null)
            {
                return null;
            }

            if (fileName == "")
            {
                return null;
            }

            if (File.Exists(fileName) == false)
            {
                return null;
            }

            Microsoft.Office.Interop.Word._Document wordDocument = null;
            Object fileNameObj = fileName;
            try
            {
                // Documents.Add with a file name creates a new document based on that file, so the
                // file on disk stays unchanged.
                wordDocument = wordApp.Documents.Add(ref fileNameObj, ref _missingObj, ref _missingObj, ref _missingObj);
            }
            catch (Exception)
            {
                if (wordDocument != null)
                {
                    wordDocument.Close(ref _falseObj, ref _missingObj, ref _missingObj);
                    wordDocument = null;
                }
                // A failed open leaves the Word instance running for the caller.
                return null;
            }
            return wordDocument;
        }

        /// <summary>
        /// This function found needed text in the document.
        /// </summary>
        /// <param name="wordDocument">
        /// The document.
        /// </param>
        /// <param name="strToFind">
        /// String which need to find.
        /// </param>
        /// <returns>
        /// Returns the range with this_string_paragraf if success. Otherwise - null.
        /// </returns>
        private Microsoft.Office.Interop.Word.Range FindStringInWordFile(Microsoft.Office.Interop.Word._Document wordDocument, String strToFind)
        {
            if (wordDocument == null)
            {
                return null;
            }

            Object findText = strToFind;
            // Word collections are 1-based. Sections are searched in order and the first section
            // containing a match is returned.
            for (Int32 x = 1; x <= wordDocument.Sections.Count; x++)
            {
                Microsoft.Office.Interop.Word.Range sectionRange = wordDocument.Sections[x].Range;
                Microsoft.Office.Interop.Word.Find sectionFind = sectionRange.Find;
                // Find.Execute takes 15 optional arguments. Only FindText is given, and the rest
                // fall back to Word's current Find settings.
                Object[] findArgs = new Object[] { findText, _missingObj, _missingObj, _missingObj, _missingObj, _missingObj, _missingObj, _missingObj, _missingObj, _missingObj, _missingObj, _missingObj, _missingObj, _missingObj, _missingObj };
                if ((Boolean)sectionFind.GetType().InvokeMember("Execute", BindingFlags.InvokeMethod, null, sectionFind, findArgs) == true)
                {
                    // Returns the range of the whole matching section, not just the matched text.
                    return sectionRange;
                }
            }
            return null;
        }

        /// <summary>
        /// Closes the active document and the Word-Application if indicator is true.
        /// </summary>
        /// <param name="wordApp">
        /// Pointer to Word-Application object.
        /// </param>
        /// <param name="wordDocument">
        /// Pointer to actual document object.
        /// </param>
        /// <param name="closeWord">
        /// Condition flag. If it is true then stop Word-Application and close files. Otherwise - just close file.
        /// </param>
        /// <returns>Returns true if success. Otherwise - false.</returns>
        private Boolean CloseDoc(ref Microsoft.Office.Interop.Word._Application wordApp, ref Microsoft.Office.Interop.Word._Document wordDocument, Boolean closeWord)
        {
            try
            {
                if (wordDocument != null)
                {
                    // Closes with SaveChanges set to false, so unsaved edits are discarded.
                    wordDocument.Close(ref _falseObj, ref _missingObj, ref _missingObj);
                    wordDocument = null;
                }
                if ((closeWord == true) && (wordApp != null))
                {
                    wordApp.Quit(ref _missingObj, ref _missingObj, ref _missingObj);
                    wordApp = null;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Delete parargraf`s text from the current document.
        /// </summary>
        /// <param name="strToDel">
        /// Text of the deleted paragraf.
        /// </param>
        /// <returns>
        /// Retunrn true if suceess. Otherwise - false.
        /// </returns>
        private Boolean DeleteRange(String strToDel)
        {
            try
            {
                // Splits the text into chunks of at most 255 characters because a search string is
                // limited to that length. For example, 600 characters are handled as chunks of
                // 255, 255 and 90.
                while (strToDel != "") //Range has size limitation of 255 characters.
                {
                    String subTextToDel = "";
                    Int32 size = 255;
                    if (size > strToDel.Length)
                    {
                        size = strToDel.Length;
                    }
                    for (Int32 i = 0; i < size; ++i)
                    {
                        subTextToDel += strToDel[i].ToString();
                    }
                    // If a chunk is not found, FindStringInWordFile returns null. Setting Text
                    // then throws, and the method returns false with earlier chunks already
                    // removed.
                    FindStringInWordFile(_docSource, subTextToDel).Text = "";
                    strToDel = strToDel.Remove(0, size);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the target document to the target file in Word-document format. (.doc)
        /// </summary>
        /// <param name="wordDocument">
        /// Pointer to target document object.
        /// </param>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <returns>Returns true if success. Otherwise - false.</returns>
        private Boolean SaveDocFile(Microsoft.Office.Interop.Word._Document wordDocument, String fileName)
        {
            if (wordDocument == null)
            {
                return false;
            }

            if (fileName == null)
            {
                return false;
            }

            if (fileName == "")
            {
                return false;
            }

            try
            {
                Object fileNameObj = fileName;
                // wdFormatDocument saves in the Word 97-2003 .doc format, whatever extension
                // fileName has.
                Object saveFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocument;
                wordDocument.SaveAs(ref fileNameObj, ref saveFormat, ref this._missingObj, ref this._missingObj, ref this._missingObj, ref this._missingObj, ref this._missingObj, ref this._missingObj, ref this._missingObj, ref this._missingObj, ref this._missingObj, ref this._missingObj, ref this._missingObj, ref this._missingObj, ref this._missingObj, ref this._missingObj);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// This function composes the paragraf`s text from the columns texts.
        /// </summary>
        /// <param name="leftText">
        /// Text of the left column.
        /// </param>
        /// <param name="rightText">
        /// Text of the right column.
        /// </param>
        /// <param name="pasteToTheEnd">
        /// String which need to add to the end of the text.
        /// </param>
        /// <returns>
        /// Returns the composed text.
        /// </returns>
        private String CompileText(String leftText, String rightText, String pasteToTheEnd)
        {
            String text = "";
            // An empty rightText leaves out the tab, so a one-column item has no trailing tab. For
            // example, ("A", "", "\r\r") gives "A\r\r\r", and ("A", "B", "\r") gives "A\tB\r\r".
            if (rightText == "")
            {
                text = leftText + "\r" + pasteToTheEnd;
            }
            else
            {
                text = leftText + "\t" + rightText + "\r" + pasteToTheEnd;
            }
            return text;
        }

        /// <summary>
        /// This function posit text to the file-report.
        /// </summary>
        /// <param name="template">
        /// Pointer to Paragraf-Template object.
        /// </param>
        /// <param name="targetDoc">
        /// Pointer to target document object.
        /// </param>
        /// <param name="leftText">
        /// Text which need to add at the left column of document.
        /// </param>
        /// <param name="rightText">
        /// Text which need to add at the right column of document.
        /// </param>
        /// <param name="takeTemplateFromParagraf">
        /// Source paragraf`s index.
        /// </param>
        /// <param name="pasteToTheEnd">
        /// String which need to add to the end of the document. Example: text = "first paragraft" + "\r" + pasteToTheEnd.
        /// </param>
        /// <returns>
        /// Returns true if success. Otherwise - false.
        /// </returns>
        private Boolean AddText(Microsoft.Office.Interop.Word._Document template, ref Microsoft.Office.Interop.Word._Document targetDoc, String leftText, String rightText, Int32 takeTemplateFromParagraf, String pasteToTheEnd)
        {
            if (targetDoc == null)
            {
                return false;
            }

            if (leftText == null)
            {
                leftText = "";
            }
            if (rightText == null)
            {
                rightText = "";
            }

            Microsoft.Office.Interop.Word.Paragraph wordParagraf;
            Object paragrafEnd;
            // New paragraphs are added before the range of the current last paragraph. With no
            // paragraphs, Missing lets Word choose the position.
            Int32 paragrafsCount = targetDoc.Paragraphs.Count;
            if (paragrafsCount == 0)
            {
                paragrafEnd = _missingObj;
            }
            else
            {
                paragrafEnd = targetDoc.Paragraphs[paragrafsCount].Range;
            }

            if (template == null)
            {
                wordParagraf = targetDoc.Paragraphs.Add(ref paragrafEnd);
                MakeStandartParagrafFormat(wordParagraf);
                wordParagraf.Range.Text = CompileText(leftText, rightText, pasteToTheEnd);
            }
            else
            {
                // The template must have at least takeTemplateFromParagraf paragraphs, otherwise
                // nothing is added. So a paragraph template needs two paragraphs.
                if (template.Paragraphs.Count < takeTemplateFromParagraf)
                {
                    return false;
                }
                wordParagraf = targetDoc.Paragraphs.Add(ref paragrafEnd);
                wordParagraf.Range.ParagraphFormat = template.Paragraphs[takeTemplateFromParagraf].Range.ParagraphFormat;

                wordParagraf.Range.ParagraphFormat.LineSpacingRule = template.Paragraphs[takeTemplateFromParagraf].Range.ParagraphFormat.LineSpacingRule;
                wordParagraf.SpaceAfterAuto = template.Paragraphs[takeTemplateFromParagraf].SpaceAfterAuto;
                wordParagraf.SpaceBeforeAuto = template.Paragraphs[takeTemplateFromParagraf].SpaceBeforeAuto;
                wordParagraf.SpaceAfter = template.Paragraphs[takeTemplateFromParagraf].SpaceAfter;
                wordParagraf.SpaceBefore = template.Paragraphs[takeTemplateFromParagraf].SpaceBefore;
                wordParagraf.Format = template.Paragraphs[takeTemplateFromParagraf].Format;

                wordParagraf.Format = template.Paragraphs[takeTemplateFromParagraf].Format;
                wordParagraf.LeftIndent = template.Paragraphs[takeTemplateFromParagraf].LeftIndent;
                wordParagraf.RightIndent = template.Paragraphs[takeTemplateFromParagraf].RightIndent;

                // Text is set after formatting, as in the template-free branch.
                wordParagraf.Range.Text = CompileText(leftText, rightText, pasteToTheEnd);
            }
            return true;
        }

        /// <summary>
        /// Recast template-Object to template_file_name and create new object of this file by call RefreshTemplate function.
        /// </summary>
        /// <param name="fileNameObj">
        /// Template-Object.
        /// </param>
        /// <returns>
        /// Returns object of the template-object if success. Otherwise - return null;
        /// </returns>
        private Microsoft.Office.Interop.Word._Document GetTemplate(Object fileNameObj)
        {
            if (fileNameObj == null)
            {
                return null;
            }

            if ((fileNameObj is String) == false)
            {
                return null;
            }

            String fileName = (String)fileNameObj;
            return this.RefreshTemplate(fileName);
        }

        /// <summary>
        /// Get document`s source-file text.
        /// </summary>
        /// <param name="fileNameObj">
        /// The file name as object.
        /// </param>
        /// <returns>Returns the text if success. Otherwise - null.</returns>
        private String getDocText(Object fileNameObj)
        {
            if (fileNameObj == null)
            {
                return null;
            }

            if ((fileNameObj is String) == false)
            {
                return null;
            }

            String fileName = (String)fileNameObj;

            // The cast to String selects the String overload, so this is not a recursive call.
            return getDocText(fileName);
        }

        /// <summary>
        /// Get document`s source-file text.
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <returns>
        /// Returns the text if success. Otherwise - null.
        /// </returns>
        private String getDocText(String fileName)
        {
            Microsoft.Office.Interop.Word._Document doc = OpenDocFile(ref _appSource, fileName);
            if (doc == null)
            {
                return null;
            }
            // Joins the text of all sections, then drops one trailing '\r', because each
            // Range.Text ends with the paragraph mark.
            String res = "";
            
            for (Int32 x = 1; x <= doc.Sections.Count; x++)
            {
                if (doc.Sections[x].Range.Text == null)
                {
                    res = res ?? "";
                }
                else
                {
                    res += doc.Sections[x].Range.Text;
                }
            }

            // Closes only the source document and keeps the Word instance running.
            CloseDoc(ref _appSource, ref doc, false);
            // Indexes the last character without a length check, so an empty result throws here.
            if (res[res.Length - 1] == '\r')
            {
                res = res.Remove(res.Length - 1);
            }
            return res;
        }

        /// <summary>
        /// This function including paragraf with source-file text and template to document.
        /// </summary>
        /// <param name="source"> 
        /// Source-file name.
        /// </param> <param name="template">
        /// Template-file name.
        /// </param>
        /// <returns>Returns true if success. Otherwise - false.</returns>
        public override Boolean AddParagraphFromSource(Object source, Object template)
        {
            if (_isInitialized == false)
            {
                return false;
            }

            Microsoft.Office.Interop.Word._Document tmp = GetTemplate(template);
            if (tmp == null)
            {
                return false;
            }
            String sourceText = getDocText(source);
            if (sourceText == null)
            {
                return false;
            }
            // Paragraphs are styled from template paragraph 2 and followed by "\r\r". The stored
            // text is built by the same CompileText call so that DeleteParagraph can find it.
            if (AddText(tmp, ref _docSource, sourceText, "", 2, "\r\r") == true)
            {
                _paragrafsTexts.Add(CompileText(sourceText, "", "\r\r"));
                return true;
            }
            return false;
        }

        /// <summary>
        /// This function including paragraf with source-file text to document.
        /// </summary>
        /// <param name="source">
        /// Source-file name.
        /// </param>
        /// <returns>
        /// Returns true if success. Otherwise - false.
        /// </returns>
        public override Boolean AddParagraphFromSource(Object source)
        {
            if (_isInitialized == false)
            {
                return false;
            }

            String sourceText = getDocText(source);
            if (sourceText == null)
            {
                return false;
            }
            if (AddText(null, ref _docSource, sourceText, "", 2, "\r\r") == true)
            {
                _paragrafsTexts.Add(CompileText(sourceText, "", "\r\r"));
                return true;
            }
            return false;
        }

        /// <summary>
        /// This function including paragraf to document.
        /// </summary>
        /// <param name="text">
        /// Text which need to add to the paragraf.
        /// </param>
        /// <param name="template">
        /// Template-file name.
        /// </param>
        /// <returns>
        /// Returns true if success. Otherwise - false.
        /// </returns>
        public override Boolean AddParagraph(String text, Object template)
        {
            if (_isInitialized == false)
            {
                return false;
            }

            Microsoft.Office.Interop.Word._Document tmp = GetTemplate(template);
            if (tmp == null)
            {
                return false;
            }

            if (AddText(tmp, ref _docSource, text, "", 2, "\r\r") == true)
            {
                _paragrafsTexts.Add(CompileText(text, "", "\r\r"));
                return true;
            }
            return false;
        }

        /// <summary>
        /// This function including paragraf to document.
        /// </summary>
        /// <param name="text">
        /// Text which need to add to the paragraf.
        /// </param>
        /// <returns>
        /// Returns true if success. Otherwise - false.
        /// </returns>
        public override Boolean AddParagraph(String text)
        {
            if (_isInitialized == false)
            {
                return false;
            }

            if (AddText(null, ref _docSource, text, "", 2, "\r\r") == true)
            {
                _paragrafsTexts.Add(CompileText(text, "", "\r\r"));
                return true;
            }
            return false;
        }

        /// <summary>
        /// This function including header_paragraf to document.
        /// </summary>
        /// <param name="leftSource">
        /// Source-file name for the left column of document.
        /// </param>
        /// <param name="rightSource">
        /// Source-file name for the right column of document.
        /// </param>
        /// <returns>
        /// Returns true if success. Otherwise - false.
        /// </returns>
        public override Boolean AddHeaderFromSource(Object leftSource, Object rightSource)
        {
            if (_isInitialized == false)
            {
                return false;
            }

            // Both sources are read before any text is inserted, so a failure in either one adds
            // nothing.
            String leftText = getDocText(leftSource);
            if (leftText == null)
            {
                return false;
            }
            String rightText = getDocText(rightSource);
            if (rightText == null)
            {
                return false;
            }

            // Headers use template paragraph 1 and end with a single "\r".
            if (AddText(null, ref _docSource, leftText, rightText, 1, "\r") == true)
            {
                _headersText.Add(CompileText(leftText, rightText, "\r"));
                return true;
            }
            return false;
        }

        /// <summary>
        /// This function including header_paragraf to document.
        /// </summary>
        /// <param name="leftSource">
        /// Source-file name for the left column of document.
        /// </param>
        /// <param name="rightSource">
        /// Source-file name for the right column of document.
        /// </param>
        /// <param name="template">
        /// Template-file name.
        /// </param>
        /// <returns>
        /// Returns true if success. Otherwise - false.
        /// </returns>
        public override Boolean AddHeaderFromSource(Object leftSource, Object rightSource, Object template)
        {
            if (_isInitialized == false)
            {
                return false;
            }

            String leftText = getDocText(leftSource);
            if (leftText == null)
            {
                return false;
            }
            String rightText = getDocText(rightSource);
            if (rightText == null)
            {
                return false;
            }
            // The template is opened after both source files are read. A source that fails to open
            // returns before this point.
            Microsoft.Office.Interop.Word._Document tmp = GetTemplate(template);
            if (tmp == null)
            {
                return false;
            }

            if (AddText(tmp, ref _docSource, leftText, rightText, 1, "\r") == true)
            {
                _headersText.Add(CompileText(leftText, rightText, "\r"));
                return true;
            }
            return false;
        }

        /// <summary>
        /// This function including header_paragraf to document.
        /// </summary>
        /// <param name="leftText">
        /// Text which need to add to the left column of document.
        /// </param>
        /// <param name="rightText">
        /// Text which need to add to the right column of document.
        /// </param>
        /// <param name="template">
        /// Template-file name.
        /// </param>
        /// <returns>
        /// Returns true if success. Otherwise - false.
        /// </returns>
        public override Boolean AddHeader(String leftText, String rightText, Object template)
        {
            if (_isInitialized == false)
            {
                return false;
            }

            Microsoft.Office.Interop.Word._Document tmp = GetTemplate(template);
            if (tmp == null)
            {
                return false;
            }

            if (AddText(tmp, ref _docSource, leftText, rightText, 1, "\r") == true)
            {
                _headersText.Add(CompileText(leftText, rightText, "\r"));
                return true;
            }
            return false;
        }

        /// <summary>
        /// This function including header_paragraf to document.
        /// </summary>
        /// <param name="leftText">
        /// Text which need to add to the left column of document.
        /// </param>
        /// <param name="rightText">
        /// Text which need to add to the right column of document.
        /// </param>
        /// <returns>
        /// Returns true if success. Otherwise - false.
        /// </returns>
        public override Boolean AddHeader(String leftText, String rightText)
        {
            if (_isInitialized == false)
            {
                return false;
            }

            if (AddText(null, ref _docSource, leftText, rightText, 1, "\r") == true)
            {
                _headersText.Add(CompileText(leftText, rightText, "\r"));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get count of headers at this document.
        /// </summary>
        /// <returns>
        /// Returns headers count.
        /// </returns>
        public override Int32 HeadersCount()
        {
            // Returns -1 when the report is not initialized, so index checks against this value
            // reject every index.
            if (_isInitialized == false)
            {
                return -1;
            }

            return _headersText.Count;
        }

        /// <summary>
        /// Get count of paragraphs at this document.
        /// </summary>
        /// <returns>
        /// Returns paragraphs count.
        /// </returns>
        public override Int32 ParagraphCount()
        {
            if (_isInitialized == false)
            {
                return -1;
            }

            return _paragrafsTexts.Count;
        }

        /// <summary>
        /// Check is exist source-file.
        /// </summary>
        /// <param name="source">
        /// Source-file name as object.
        /// </param>
        /// <returns>
        /// Returns true if source-name is String_Object and source-file exists. Otherwise - false.
        /// </returns>
        public override Boolean SourceExists(Object source)
        {
            if (_isInitialized == false)
            {
                return false;
            }

            if (source == null)
            {
                return false;
            }

            if ((source is String) == false)
            {
                return false;
            }

            String sourceName = (String)source;
            // The opened document is closed again, keeping the Word instance running.
            Microsoft.Office.Interop.Word._Document doc = OpenDocFile(ref _appSource, sourceName);
            if (doc == null)
            {
                return false;
            }
            CloseDoc(ref _appSource, ref doc, false);
            
            return true;
        }

        /// <summary>
        /// This function get needed header_paragraf`s text.
        /// </summary>
        /// <param name="index">
        /// ID of needed header_paragraf.
        /// </param>
        /// <returns>Returns header text of available header or null of not.</returns>
        public override String GetHeaderText(Int32 index)
        {
            // Index is 0-based over the headers added so far.
            if (index >= HeadersCount())
            {
                return null;
            }
            if (index < 0)
            {
                return null;
            }
            return _headersText[index];
        }

        /// <summary>
        /// This function get needed paragraf`s text.
        /// </summary>
        /// <param name="index">
        /// ID of needed paragraf.
        /// </param>
        /// <returns>Returns paragraf text of available paragraf or null of not.</returns>
        public override String GetParagraphText(Int32 index)
        {
            if (index >= ParagraphCount())
            {
                return null;
            }
            if (index < 0)
            {
                return null;
            }
            return _paragrafsTexts[index];
        }

        /// <summary>
        /// This function deletes header_paragraf from the document.
        /// </summary>
        /// <param name="index">
        /// ID of needed header_paragraf.
        /// </param>
        /// <returns>Returns true if success. Otherwise - false.</returns>
        public override Boolean DeleteHeader(Int32 index)
        {
            if (index >= HeadersCount())
            {
                return false;
            }
            if (index < 0)
            {
                return false;
            }

            // Removes the text from the document but keeps the entry in _headersText. Counts and
            // indexes stay the same after a deletion.
            if (DeleteRange(_headersText[index]) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This function deletes paragraf from the document.
        /// </summary>
        /// <param name="index">
        /// ID of needed paragraf.
        /// </param>
        /// <returns>
        /// Returns true if success. Otherwise - false.
        /// </returns>
        public override Boolean DeleteParagraph(Int32 index)
        {
            if (index >= ParagraphCount())
            {
                return false;
            }

            if (index < 0)
            {
                return false;
            }

            // The first section containing a match is the one changed, so two identical paragraphs
            // cannot be deleted separately.
            if (DeleteRange(_paragrafsTexts[index]) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Make Word-Application window is visible and just show the report.
        /// </summary>
        public override void Show()
        {
            if (_isInitialized == false)
            {
                return;
            }

            // Closes the template before making Word visible, so it is not shown to the user. A
            // later templated add opens it again.
            if (CloseDoc(ref _appSource, ref _templateSource, false) == false)
            {
                return;
            }

            _appSource.Visible = true;
            _isVisible = true;
        }

        /// <summary>
        /// Make Word-Application window is unseen and just hide the report.
        /// </summary>
        public override void Hide()
        {
            if (_isInitialized == false)
            {
                return;
            }

            // Does nothing to the document; it only hides the Word window.
            _appSource.Visible = false;
            _isVisible = false;
        }

        /// <summary>
        /// Get Visibility flag of the report.
        /// </summary>
        /// <returns>
        /// Returns true if the report is visible. Otherwise - false.
        /// </returns>
        public override Boolean IsVisible()
        {
            if(_isInitialized == false)
            {
                return false;
            }

            return _isVisible;
        }

        /// <summary>
        /// Close the document and word-application.
        /// </summary>
        /// <returns>
        /// Returns true if success. Otherwise - false.
        /// </returns>
        public override Boolean CloseReport()
        {
            // The template document is closed first, then the report document, and then Word is
            // quit. If the template fails to close, everything else stays open.
            if (CloseDoc(ref _appSource, ref _templateSource, false) == false)
            {
                return false;
            }

            Boolean result = CloseDoc(ref _appSource, ref _docSource, true);
            if (result == true)
            {
                // Both text lists keep their entries until the next Initialize call replaces them.
                _templateFileName = "";
                _isInitialized = false;
                _isVisible = false;
            }
            return result;
        }

        /// <summary>
        /// Reopen template-source and reinit the document.
        /// </summary>
        /// <returns>
        /// Returns true if success. Otherwise - false.
        /// </returns>
        public override Boolean ReOpenReport()
        {
            // Passing "" reinitializes without a template.
            _isInitialized = Initialize("");
            return _isInitialized;
        }

        /// <summary>
        /// Reopen template-source and reinit the document.
        /// </summary>
        /// <returns>
        /// Returns true if success. Otherwise - false.
        /// </returns>
        public override Boolean ReOpenReport(Object template)
        {
            _isInitialized = Initialize(template);
            return _isInitialized;
        }

        /// <summary>
        /// Save the document in Word-document format.
        /// </summary>
        /// <returns>
        /// Returns true if success. Otherwise - false.
        /// </returns>
        public override Boolean SaveReport(String saveFileName)
        {
            if (_isInitialized == false)
            {
                return false;
            }

            if (saveFileName == null)
            {
                return false;
            }

            if (saveFileName == "")
            {
                return false;
            }

            // Saves to disk but keeps the document open. Word may prompt or fail if the target
            // path is locked.
            return SaveDocFile(_docSource, saveFileName);
        }

        /// <summary>
        /// Get report`s initialization status.
        /// </summary>
        /// <returns>
        /// Returns true if report was successfully initialized. Otherwise - false.
        /// </returns>
        public override Boolean IsInitialized()
        {
            return _isInitialized;
        }
    }
}
