/*
 * JSON root of the model script. CheckModel deserializes it and passes models to GetBimItems.
 */
using Pelvira.Bim;
using System.Collections.Generic;

namespace McBimChecking
{
    public class JsModelRoot
    {
        public List<JsModelQuery> models { get; set; } = new List<JsModelQuery>();
    }
}
