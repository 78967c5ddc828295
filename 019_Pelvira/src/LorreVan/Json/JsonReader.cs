/*
 * Reads a JSON script into a list of JsLayer objects and one JsOutput, using Newtonsoft's
 * streaming JsonTextReader instead of deserializing into classes. Parse walks the tokens one at a
 * time and keeps two stacks side by side: the tokens still open and the lowercased property names
 * around the current token. Each scalar value is routed by comparing the last few names on the
 * name stack, for example layer, select, filepath. New layers and selections are created at the
 * matching objects and kept in locals, so later values always go to the most recent ones. Unknown
 * keys are ignored, and any exception ends the parse with false while keeping whatever was already
 * filled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Pelvira.Geometry;
using Newtonsoft.Json;
using System.IO;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Bim;

namespace LorreVan.Json
{
    //----------------------------------------------------------------------------------------

    public class JsonReader : INetExecScriptParser, IDisposable
    {
        /// <summary>
        /// Key names compared against property names after ToLower, so JSON keys match whatever
        /// their case. Most tests look only at the top few entries of the name stack, not the full
        /// path from the root; the layer and select-array object tests check the stack depth
        /// exactly.
        /// </summary>
        private const string _sLayer                = "layer";
        private const string _sLayers               = "layers";
        private const string _sSelect               = "select";
        private const string _sName                 = "name";
        private const string _sComment              = "comment";
        private const string _sBcf                  = "bcf";
        private const string _sFilepath             = "filepath";
        private const string _sOutstructurefilepath = "outstructurefilepath";
        private const string _sTypefilter           = "typefilter";
        private const string _sApply                = "apply";
        private const string _sColor                = "color";
        private const string _sStoreyfilter         = "storeyfilter";
        private const string _sCondition            = "condition";
        private const string _sValue                = "value";
        private const string _sOutput               = "output";
        private const string _sOutfilepath          = "outfilepath";
        private const string _sFormat               = "format";
        private const string _sTranslation          = "translation";
        private const string _sDeltax               = "deltax";
        private const string _sDeltay               = "deltay";
        private const string _sDeltaz               = "deltaz";
        private const string _sRotationxy           = "rotationxy";
        private const string _sRotationxz           = "rotationxz";
        private const string _sRotationyz           = "rotationyz";
        private const string _sTransparency         = "transparency";
        private const string _sCamera               = "camera";
        private const string _sPosition             = "position";
        private const string _sX                    = "x";
        private const string _sY                    = "y";
        private const string _sZ                    = "z";
        private const string _sFieldofview          = "fieldofview";
        private const string _sArchitecture         = "architecture";
        private const string _sVisibility           = "visibility";
        private const string _sCompression          = "compression";

        //------------------------------------------------------------------------------------
        public JsonReader()
        {
        }

        //------------------------------------------------------------------------------------
        public void Dispose()
        {
        }

        //------------------------------------------------------------------------------------
        //
        //                       READ JSON
        //
        //------------------------------------------------------------------------------------

        //возвращает false при ошибке разбора

        public bool Parse(string sJson, out List<JsLayer> ResultLayers, out JsOutput output)
        {
            // Both out values are created before the try, so callers always get non-null objects,
            // even when parsing fails part way.
            ResultLayers = new List<JsLayer>();
            output       = new JsOutput();

            // The most recently created layer and selection. Values under "layer" or "select" are
            // written to these, so a layer value that arrives before any layer object exists (null
            // _Layer) is dropped.
            JsLayer  _Layer  = null;
            JsSelect _Select = null;

            bool bResult = false;

            try
            {
                // sKeyWord is the current lowercased key. aKeyWords is the stack of keys enclosing
                // the current token, with "layers" stored as "layer".
                string sKeyWord = ""; List<string> aKeyWords = new List<string>();
                // Stack of tokens still open: containers, pending property names and the value
                // just read, which the branches below pop again.
                List<JsonToken> aTokens   = new List<JsonToken>();

                using (JsonTextReader oJsonReader = new JsonTextReader(new StringReader(sJson)))
                {
                    while (oJsonReader.Read())
                    {
                        // Every token is pushed first, end tokens included, so the unwinding loops
                        // below start by popping the end token itself.
                        aTokens.Add(oJsonReader.TokenType);

                        // Name-stack depth before this token is handled. For a scalar value the
                        // top entry is its own key, so aKeyWords[iKeywordsCount - 1] is that key
                        // and the entries below it are the enclosing keys.
                        int iKeywordsCount = aKeyWords.Count;

                        // Tokens without a value are structural: start or end of an object, array
                        // or constructor, or else a null value.
                        if (oJsonReader.Value == null)
                        {
                            // A layer starts only when the token stack is exactly {, name, [, {
                            // and the name stack is exactly ["layer"], that is, for each element
                            // of a top-level "layer"/"layers" array. Example:
                            // {"layers":[{...},{...}]} gives two layers, because each element's
                            // closing brace unwinds back to { "layer" [.
                            if (JsonToken.StartObject == oJsonReader.TokenType &&
                                aTokens.Count == 4 &&
                                aTokens[0] == JsonToken.StartObject &&
                                aTokens[1] == JsonToken.PropertyName &&
                                aTokens[2] == JsonToken.StartArray &&
                                aTokens[3] == JsonToken.StartObject &&
                                iKeywordsCount == 1 && aKeyWords[iKeywordsCount - 1] == _sLayer)
                            {
                                _Layer  = new JsLayer();
                                ResultLayers.Add(_Layer);
                            }
                            else
                            if (JsonToken.StartObject == oJsonReader.TokenType &&
                                _Layer != null &&
                                aTokens.Count > 2 &&
                                aTokens[aTokens.Count - 2] == JsonToken.StartArray &&
                                aTokens[aTokens.Count - 1] == JsonToken.StartObject &&
                                iKeywordsCount == 2 && 
                                aKeyWords[iKeywordsCount - 2] == _sLayer && 
                                aKeyWords[iKeywordsCount - 1] == _sSelect)
                            {
                                // Reached for each object in a "select" array directly inside a
                                // layer. The previous selection is dropped if it has no file path,
                                // which removes the empty one made by the "select" key and any
                                // earlier element without "filepath". Example:
                                // [{"filepath":"a"},{},{"filepath":"c"}] keeps a and c; a last
                                // element without a path is kept.
                                if (_Layer.Selections.Count > 0 && string.IsNullOrEmpty(_Layer.Selections[_Layer.Selections.Count - 1].IfcFilePath))
                                {
                                    _Layer.Selections.RemoveAt(_Layer.Selections.Count-1);
                                }

                                _Select = new JsSelect();
                                _Layer.Selections.Add(_Select);
                            }
                            else
                            if ((JsonToken.EndObject == oJsonReader.TokenType))
                            {
                                // Closing an object pops tokens down to and including its
                                // StartObject, removing one key for each property name popped. The
                                // property name that introduced the object stays and is cleared by
                                // the next key or the enclosing object's end.
                                while (aTokens.Count > 0)
                                {
                                    JsonToken iToken = aTokens[aTokens.Count - 1]; aTokens.RemoveAt(aTokens.Count - 1);
                                    if (iToken == JsonToken.PropertyName && aKeyWords.Count > 0)
                                    {
                                        aKeyWords.RemoveAt(aKeyWords.Count - 1);
                                    }
                                    if (iToken == JsonToken.StartObject) { break; }
                                }
                            }
                            else
                            if ((JsonToken.EndArray == oJsonReader.TokenType))
                            {
                                // Closing an array pops down to its StartArray without touching
                                // keys; the array's own property name stays until the next key or
                                // the enclosing end clears it.
                                while (aTokens.Count > 0)
                                {
                                    JsonToken iToken = aTokens[aTokens.Count - 1]; aTokens.RemoveAt(aTokens.Count - 1);
                                    if (iToken == JsonToken.StartArray) { break; }
                                }
                            }
                            else
                            if ((JsonToken.EndConstructor == oJsonReader.TokenType))
                            {
                                // Constructor tokens are unwound the same way as arrays.
                                while (aTokens.Count > 0)
                                {
                                    JsonToken iToken = aTokens[aTokens.Count - 1]; aTokens.RemoveAt(aTokens.Count - 1);
                                    if (iToken == JsonToken.StartConstructor) { break; }
                                }
                            }
                            else
                            if (JsonToken.Null == oJsonReader.TokenType)
                            {
                                // A null value is discarded together with its property name and
                                // key, so a null property changes no field and leaves both stacks
                                // as they were before the key.
                                aTokens.RemoveAt(aTokens.Count - 1);
                                if (aTokens.Count > 0 && aTokens[aTokens.Count - 1] == JsonToken.PropertyName)
                                {
                                    aTokens.RemoveAt(aTokens.Count - 1);
                                    if (aKeyWords.Count > 0) { aKeyWords.RemoveAt(aKeyWords.Count - 1); }
                                }
                            }
                        }
                        else
                        if (JsonToken.PropertyName == oJsonReader.TokenType)
                        {
                            // A property name directly below this one means the previous key's
                            // value was an object or array that has already closed, or a
                            // typefilter string. That stale key is removed from both stacks before
                            // the new one is pushed.
                            if (aKeyWords.Count > 0 && aTokens.Count >= 2 && aTokens[aTokens.Count - 2] == JsonToken.PropertyName)
                            {
                                aTokens.RemoveAt(aTokens.Count - 2);
                                aKeyWords.RemoveAt(aKeyWords.Count - 1);
                            }

                            // Lowercasing here makes all comparisons below case-insensitive.
                            sKeyWord = oJsonReader.Value.ToString().ToLower();
                            aKeyWords.Add(sKeyWord);

                            // "layers" is stored as "layer" so that both spellings reach the same
                            // branches.
                            if (sKeyWord == _sLayers && aKeyWords.Count > 0)
                            {
                                sKeyWord = _sLayer;
                                aKeyWords[aKeyWords.Count - 1] = sKeyWord;
                            }

                            // Each "select" key inside a layer creates a selection at once, which
                            // serves a single-object value. For an array value this placeholder
                            // has no path and is dropped at the first element.
                            if (sKeyWord == _sSelect && _Layer != null)
                            {
                                _Select = new JsSelect();
                                _Layer.Selections.Add(_Select);
                            }
                        }
                        else
                        {
                            if (JsonToken.String == oJsonReader.TokenType)
                            {
                                // Strings are routed by their enclosing keys: directly under a
                                // layer (name, comment, bcf), under layer/select, layer/apply,
                                // layer/select/storeyfilter, or under any "output". Strings in any
                                // other place are ignored.
                                if (_Layer != null && iKeywordsCount >= 2 && aKeyWords[iKeywordsCount - 2] == _sLayer)
                                {
                                    switch (aKeyWords[iKeywordsCount - 1])
                                    {
                                        case _sName:        _Layer.Name     = oJsonReader.Value.ToString(); break;
                                        case _sComment:     _Layer.Comment  = oJsonReader.Value.ToString(); break;
                                        case _sBcf:         _Layer.BcfPath  = oJsonReader.Value.ToString(); break;
                                    }
                                }
                                else
                                if (iKeywordsCount >= 3 && aKeyWords[iKeywordsCount - 3] == _sLayer && aKeyWords[iKeywordsCount - 2] == _sSelect &&
                                    _Select != null)
                                {
                                    switch (aKeyWords[iKeywordsCount - 1])
                                    {
                                        case _sFilepath:            _Select.IfcFilePath         = oJsonReader.Value.ToString(); break;
                                        case _sOutstructurefilepath:_Select.OutStructureFilePath= oJsonReader.Value.ToString(); break;
                                        // For "typefilter" only the string token is popped, and
                                        // the usual scalar cleanup is skipped. The key therefore
                                        // stays on the stack and each string of a "typefilter"
                                        // array is appended in turn. A single string also works,
                                        // because the leftover key is cleared by the next key or
                                        // the enclosing end.
                                        case _sTypefilter:          _Select.TypeFilters.Add(oJsonReader.Value.ToString()); aTokens.RemoveAt(aTokens.Count - 1); continue;
                                    }
                                }
                                else
                                if (_Layer != null && iKeywordsCount >= 3 && aKeyWords[iKeywordsCount - 3] == _sLayer && aKeyWords[iKeywordsCount - 2] == _sApply)
                                {
                                    if (aKeyWords[iKeywordsCount - 1] == _sColor)
                                    {
                                        try
                                        {
                                            // FromHtml takes forms such as "#FF0000" or a known
                                            // color name. A value it cannot read throws, is
                                            // swallowed here and keeps the earlier color, rather
                                            // than failing the whole parse.
                                            _Layer.Apply.Color = ColorTranslator.FromHtml(oJsonReader.Value.ToString());
                                        }
                                        catch (Exception) {}
                                    }
                                }
                                else
                                if (iKeywordsCount >=4 && aKeyWords[iKeywordsCount - 4] == _sLayer && aKeyWords[iKeywordsCount - 3] == _sSelect && 
                                    aKeyWords[iKeywordsCount - 2] == _sStoreyfilter && _Select != null)
                                {
                                    // String form of the storey filter. A numeric "value" is
                                    // handled in the number branch below.
                                    switch (aKeyWords[iKeywordsCount - 1])
                                    {
                                        case _sName:        _Select.StoreyFilter.Name      = oJsonReader.Value.ToString(); break;
                                        case _sCondition:   _Select.StoreyFilter.Condition = oJsonReader.Value.ToString(); break;
                                        case _sValue:       _Select.StoreyFilter.Value     = oJsonReader.Value.ToString(); break;
                                    }
                                }
                                else
                                if (iKeywordsCount >= 2 && aKeyWords[iKeywordsCount - 2] == _sOutput)
                                {
                                    // Output keys are matched only by the key just above them, so
                                    // "outfilepath" and "format" under any object named "output",
                                    // at any depth, fill the single JsOutput.
                                    switch (aKeyWords[iKeywordsCount - 1])
                                    {
                                        case _sOutfilepath: output.Path = oJsonReader.Value.ToString(); break;
                                        case _sFormat:      output.Format = oJsonReader.Value.ToString(); break;
                                    }
                                }
                            }
                            else
                            if ((JsonToken.Float == oJsonReader.TokenType || JsonToken.Integer == oJsonReader.TokenType))
                            {
                                // Integer and float tokens are both passed through Convert, so 3
                                // and 3.0 give the same result. A number that Convert cannot
                                // handle throws and makes Parse return false.
                                if (iKeywordsCount >= 4 && aKeyWords[iKeywordsCount - 4] == _sLayer && aKeyWords[iKeywordsCount - 3] == _sApply && 
                                    aKeyWords[iKeywordsCount - 2] == _sTranslation && _Layer != null)
                                {
                                    // The offset is read, one component is changed, and it is
                                    // written back after the switch. Each of deltax, deltay and
                                    // deltaz therefore keeps the other two components. Example:
                                    // {"deltax":2,"deltaz":5} gives X = 2, Z = 5, with Y as
                                    // before.
                                    Vector3d V   = _Layer.Apply.Translation.Offset;
                                    switch(aKeyWords[iKeywordsCount - 1])
                                    {
                                     //─────
                                        case _sDeltax: V.X = Convert.ToDouble(oJsonReader.Value); break;
                                        case _sDeltay: V.Y = Convert.ToDouble(oJsonReader.Value); break;
                                        case _sDeltaz: V.Z = Convert.ToDouble(oJsonReader.Value); break;
                                     //─────
                                        case _sRotationxy: _Layer.Apply.Translation.RotationXY   = Convert.ToSingle(oJsonReader.Value); break;
                                        case _sRotationxz: _Layer.Apply.Translation.RotationXZ   = Convert.ToSingle(oJsonReader.Value); break;
                                        case _sRotationyz: _Layer.Apply.Translation.RotationYZ   = Convert.ToSingle(oJsonReader.Value); break;
                                    }
                                    // Also runs for the rotation keys, where V is the offset
                                    // exactly as read.
                                    _Layer.Apply.Translation.Offset  = V;
                                }
                                else
                                if (iKeywordsCount >= 3 && aKeyWords[iKeywordsCount - 3] == _sLayer && aKeyWords[iKeywordsCount - 2] == _sApply && 
                                    aKeyWords[iKeywordsCount - 1] == _sTransparency && _Layer != null)
                                {
                                    // Matches only "transparency" directly under layer/apply; the
                                    // value is stored as read.
                                    _Layer.Apply.Transparency = Convert.ToSingle(oJsonReader.Value);
                                }
                                else
                                if (iKeywordsCount >= 5 && aKeyWords[iKeywordsCount - 5] == _sLayer && aKeyWords[iKeywordsCount - 4] == _sApply && 
                                    aKeyWords[iKeywordsCount - 3] == _sCamera && aKeyWords[iKeywordsCount - 2] == _sPosition && _Layer != null)
                                {
                                    // Same read, change, write back as the offset. Each of x, y
                                    // and z sets one coordinate of the camera position, converted
                                    // through float.
                                    Point3d C = _Layer.Apply.Camera.Position;
                                    switch(aKeyWords[iKeywordsCount - 1])
                                    {
                                        case _sX: C.X = Convert.ToSingle(oJsonReader.Value); break;
                                        case _sY: C.Y = Convert.ToSingle(oJsonReader.Value); break;
                                        case _sZ: C.Z = Convert.ToSingle(oJsonReader.Value); break;
                                    }
                                    _Layer.Apply.Camera.Position = C;
                                }
                                else
                                if (iKeywordsCount >= 4 && aKeyWords[iKeywordsCount - 4] == _sLayer && aKeyWords[iKeywordsCount - 3] == _sApply && 
                                    aKeyWords[iKeywordsCount - 2] == _sCamera && _Layer != null)
                                {
                                    // Angles and field of view are direct keys of
                                    // layer/apply/camera. Keys under camera/position were already
                                    // taken by the branch above, which tests "position" as the
                                    // second key from the top.
                                    switch(aKeyWords[iKeywordsCount - 1])
                                    {
                                        case _sRotationxy: _Layer.Apply.Camera.RotationXY = Convert.ToSingle(oJsonReader.Value); break;
                                        case _sRotationxz: _Layer.Apply.Camera.RotationXZ = Convert.ToSingle(oJsonReader.Value); break;
                                        case _sRotationyz: _Layer.Apply.Camera.RotationYZ = Convert.ToSingle(oJsonReader.Value); break;
                                        case _sFieldofview:_Layer.Apply.Camera.FieldOfView = Convert.ToSingle(oJsonReader.Value); break;
                                    }
                                }
                                else
                                if (iKeywordsCount >= 4 && aKeyWords[iKeywordsCount - 4] == _sLayer && aKeyWords[iKeywordsCount - 3] == _sSelect &&
                                    aKeyWords[iKeywordsCount - 2] == _sStoreyfilter && aKeyWords[iKeywordsCount - 1] == _sValue && _Select != null)
                                {
                                    // A numeric storey filter value is stored as a double, while a
                                    // string value is stored as text by the string branch. The
                                    // stored value's form therefore follows how the JSON writes
                                    // it.
                                    _Select.StoreyFilter.Value = Convert.ToDouble(oJsonReader.Value);
                                }
                            }
                            else
                            if (JsonToken.Boolean == oJsonReader.TokenType)
                            {
                                if (iKeywordsCount >= 3 && aKeyWords[iKeywordsCount - 3] == _sLayer && aKeyWords[iKeywordsCount-2] == _sSelect  &&
                                    aKeyWords[iKeywordsCount - 1] == _sArchitecture && _Select != null)
                                {
                                    // The architecture flag is only ever set: false leaves Flags
                                    // unchanged.
                                    if (Convert.ToBoolean(oJsonReader.Value))
                                    {
                                        _Select.Flags |= JsSelect.Flag_Architecture;
                                    }
                                }
                                else
                                if (_Layer != null && iKeywordsCount >= 3 && aKeyWords[iKeywordsCount - 3] == _sLayer && aKeyWords[iKeywordsCount - 2] == _sApply && aKeyWords[iKeywordsCount - 1] == _sVisibility)
                                {
                                    // Only "visibility" directly under layer/apply is read here.
                                    _Layer.Apply.Visibility = Convert.ToBoolean(oJsonReader.Value);
                                }
                                else
                                if (iKeywordsCount >= 2 && aKeyWords[iKeywordsCount - 2] == _sOutput && aKeyWords[iKeywordsCount - 1] == _sCompression)
                                {
                                    // "compression" under any "output" key sets Archive.
                                    output.Archive = Convert.ToBoolean(oJsonReader.Value);
                                }                               
                            }

                            // After a string, number or boolean value, the key and two tokens (the
                            // value and its property name) are popped. This returns both stacks to
                            // the enclosing object; the typefilter case skips this through
                            // continue.
                            if (aKeyWords.Count > 0) { aKeyWords.RemoveAt(aKeyWords.Count - 1); }
                            if (aTokens.Count > 0)   { aTokens.RemoveAt(aTokens.Count - 1);     }
                            if (aTokens.Count > 0)   { aTokens.RemoveAt(aTokens.Count - 1);     }
                        }
                    }
                }

                // Reached only when the reader has consumed the whole input without an exception.
                bResult = true;
            }
            catch(Exception e)
            {
                // JsonTextReader.Read throws on malformed JSON and Convert throws on values it
                // cannot convert. Both are logged here by message only, and the partly filled
                // results are kept.
                Log.ErrorMessage(e.Message);
            }

            // True after a full read, false after any exception.
            return bResult;
        }
    }
}
