internal partial class Module1 {
    /// <summary>
    /// Ignores the contour and the bInside flag and returns a fixed negative status code. Under COM
    /// HRESULT rules a negative value counts as failure, so a caller that checks the sign sees this
    /// call fail every time.
    /// </summary>
    internal static unsafe int AreaEntitySetContour(IMcAreaEntity* self, mcsPline3d* contour, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bInside) {
        return -2147467263;
    }
    /// <summary>
    /// Has an empty body, so destroying an area entity through this entry point releases nothing.
    /// Any cleanup for the net-side area entity goes through DestroyNetAreaEntity further down.
    /// </summary>
    internal static unsafe void DestroyAreaEntity(IMcAreaEntity* self) {
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsCalculatorAvailable(IMcCalculator* self) {
        return true;
    }
    /// <summary>
    /// Hands self to uvi, cast to IMcObject*. The other destroy routines that use uvi rely on the
    /// same cast, so whatever uvi does for the shared object layout happens here too.
    /// </summary>
    internal static unsafe void DestroyCalculator(IMcCalculator* self) {
        uvi((IMcObject*)self);
    }
    /// <summary>
    /// Adds no cleanup of its own. It casts to IMcCalculator* and goes through DestroyCalculator,
    /// so a net calculator ends up in uvi just like a plain calculator.
    /// </summary>
    internal static unsafe void DestroyNetCalculator(IMcNetCalculator* self) {
        DestroyCalculator((IMcCalculator*)self);
    }
    /// <summary>
    /// Has an empty body, so nothing is released for this calculator type. Unlike
    /// DestroyNetCalculator, it does not chain to DestroyCalculator.
    /// </summary>
    internal static unsafe void DestroyGearGostCalculator(IMcGearGOSTCalculator* self) {
    }
    /// <summary>
    /// Has an empty body, like DestroyPointEntity below. The net-side path entity has its own
    /// destroy routine, DestroyNetPathEntity, which calls php.
    /// </summary>
    internal static unsafe void DestroyPathEntity(IMcPathEntity* self) {
    }
    internal static unsafe void DestroyPointEntity(IMcPointEntity* self) {
    }
    /// <summary>
    /// Follows the same single uvi call as DestroyCalculator, after a cast to IMcObject*.
    /// </summary>
    internal static unsafe void DestroySpecObjectsTreeControl(IMcSpecObjectsTreeControl* self) {
        uvi((IMcObject*)self);
    }
    internal static unsafe void DestroySpecProjectInteract(IMcSpecProjectInteract* self) {
        uvi((IMcObject*)self);
    }
    /// <summary>
    /// Like the other Notebook entry points that return int, this ignores every argument, including
    /// the callback pointer, and returns the same fixed negative status. No state is kept between
    /// these calls, so the order in which a caller uses them makes no difference.
    /// </summary>
    internal static unsafe int NotebookSetCallback(IMcNotebook* self, IDictionaryCallback* pNtBook) {
        return -2147467263;
    }
    /// <summary>
    /// The filename pointer is never read, so any string, null included, gives the same failing
    /// status.
    /// </summary>
    internal static unsafe int NotebookOpenFile(IMcNotebook* self, char* szFilename) {
        return -2147467263;
    }
    internal static unsafe int NotebookSetReturnType(IMcNotebook* self, int iRetType) {
        return -2147467263;
    }
    internal static unsafe int NotebookGetValue(IMcNotebook* self, AtlString* strVal) {
        return -2147467263;
    }
    internal static unsafe int NotebookEnable(IMcNotebook* self, int bEnable) {
        return -2147467263;
    }
    internal static unsafe int NotebookClose(IMcNotebook* self, int bClose) {
        return -2147467263;
    }
    /// <summary>
    /// Returns a null window handle whatever parent is passed. Callers must expect null from this
    /// and from NotebookGetWindow, since no window is ever created or stored.
    /// </summary>
    internal static unsafe HWND__* NotebookCreateWindow(IMcNotebook* self, HWND__* hParent) {
        return null;
    }
    internal static unsafe int NotebookAttach(IMcNotebook* self, HWND__* hParent) {
        return -2147467263;
    }
    internal static unsafe HWND__* NotebookGetWindow(IMcNotebook* self) {
        return null;
    }
    /// <summary>
    /// Has an empty body, which fits NotebookAttach never storing a window.
    /// </summary>
    internal static unsafe void NotebookDetach(IMcNotebook* self) {
    }
    /// <summary>
    /// The tables pointer is never dereferenced, so passing null here is harmless and gives the
    /// same fixed status as any other input.
    /// </summary>
    internal static unsafe int NotebookSetTables(IMcNotebook* self, NativeRecord44* tables) {
        return -2147467263;
    }
    /// <summary>
    /// Routes the rich edit control through the shared uvi cleanup, the same way as the tree
    /// control and the project interact object.
    /// </summary>
    internal static unsafe void DestroyTTRichEditControl(IMcTTRichEditControl* self) {
        uvi((IMcObject*)self);
    }
    internal static unsafe int NotebookTableSetCallback(IMcNotebookTableControl* self, IDictionaryCallback* pNtBook) {
        return -2147467263;
    }
    internal static unsafe void DestroyNotebookTableControl(IMcNotebookTableControl* self) {
        uvi((IMcObject*)self);
    }
    /// <summary>
    /// Differs from its neighbours: the object is cast to IMcPropertySource* and passed to uyn
    /// instead of uvi.
    /// </summary>
    internal static unsafe void DestroyMgdXmlPropertySrc(IMcMgdXmlPropertySrc* self) {
        uyn((IMcPropertySource*)self);
    }
    /// <summary>
    /// Reads a public member of pObj by name through reflection. It tries a property first and then
    /// a public instance field, and returns null when neither exists. The self pointer is never
    /// used. A null result can mean either that no member was found or that the member holds null,
    /// and the caller cannot tell which.
    /// </summary>
    internal static unsafe object GetMemberValue(CMcNetCalculator* self, McsStringW* prName, object pObj) {
        System.Reflection.MemberInfo member;
        object value = null;
        // pObj.GetType() throws NullReferenceException when pObj is null, so callers must pass a
        // live object.
        System.Type type = pObj.GetType();
        // Type.GetProperty(string) with no binding flags searches public instance and static
        // properties. If several public properties share the name, it throws
        // AmbiguousMatchException rather than returning null.
        member = type.GetProperty(PtrToString(uge(prName)));
        if (member == null) {
            // This runs only when no property matched. It converts the name again and, because of
            // the flags, finds only public instance fields; static fields are not found.
            member = type.GetField(PtrToString(uge(prName)), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
        }
        // The is-checks choose the right GetValue overload. A property is read with a null index
        // array, and a field is read directly from pObj.
        if (member != null) {
            if (member is System.Reflection.PropertyInfo) {
                value = ((System.Reflection.PropertyInfo)member).GetValue(pObj, null);
            } else if (member is System.Reflection.FieldInfo) {
                value = ((System.Reflection.FieldInfo)member).GetValue(pObj);
            }
        }
        return value;
    }
    /// <summary>
    /// Ignores the variant and the index and always returns 1, so the caller gets the same status
    /// for any input.
    /// </summary>
    internal static unsafe int GearAnlSetValue(CMcGearAnlNetCalculator* self, MCSVariant* vValue, int iIndex) {
        return 1;
    }
    /// <summary>
    /// Returns the same fixed negative status as NotebookOpenFile, without reading the filename.
    /// </summary>
    internal static unsafe int NetNotebookOpenFile(Pelvira.DataServices.CMcNetNotebook* self, char* szFilename) {
        return -2147467263;
    }
    /// <summary>
    /// Looks up an attribute of an XML node by a native wide-character name and returns its string
    /// value, or null when the lookup cannot be done.
    /// </summary>
    internal static unsafe string GetAttributeValue_Net(System.Xml.XmlNode pEl, char* pszName) {
        // The guard returns null for a null node, a null name pointer, or an empty name whose
        // first char is the terminator, before any conversion or lookup happens.
        if (pEl != null && pszName != null && *pszName != '\0') {
            System.Xml.XmlNode attribute;
            System.Xml.XmlAttributeCollection attributes = pEl.Attributes;
            // XmlNode.Attributes is null for node kinds that cannot carry attributes, such as text
            // nodes. In that case this returns null instead of throwing.
            if (null == attributes) {
                return null;
            }
            string name = PtrToString(pszName);
            attribute = attributes.GetNamedItem(name);
            // GetNamedItem returns null when the element has no attribute with that exact,
            // case-sensitive name. That null goes back to the caller, so a missing attribute and
            // an unusable node look the same.
            if (null == attribute) {
                return null;
            }
            return attribute.Value;
        }
        return null;
    }
    /// <summary>
    /// Reads an attribute and parses it as int, falling back to def whenever it cannot. For
    /// example, "42" gives 42, while a missing attribute, "4.2" or "abc" gives def.
    /// </summary>
    internal static unsafe int varReadAttributeInt(System.Xml.XmlNode pEl, char* pszName, int def) {
        string text = GetAttributeValue_Net(pEl, pszName);
        if (null == text) {
            return def;
        }
        int parsed, result;
        // int.TryParse uses NumberStyles.Integer and the current culture. Surrounding spaces and a
        // leading sign are accepted, so " -7 " gives -7. A value too large for int, such as
        // "3000000000", fails to parse and gives def rather than overflowing.
        if (!int.TryParse(text, out parsed)) {
            result = def;
        } else {
            result = parsed;
        }
        return result;
    }
    /// <summary>
    /// Uses a different cleanup call from the Mc objects above: the cast is to IMObject* and the
    /// call goes to ucx.
    /// </summary>
    internal static unsafe void DestroyProgress(IMcsProgress* self) {
        ucx((IMObject*)self);
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool CheckRowEquals(CheckRow* self, CheckRow* rowin) {
        // The count check comes first so the loop below never indexes rowin past its end. With
        // counts 3 and 4, this returns false at once.
        if (vjv((NativeRecord02*)self) != vjv((NativeRecord02*)rowin)) {
            return false;
        }
        for (int index = 0; index < vjv((NativeRecord02*)self); index++) {
            // Reads self's element with vjx and rowin's with abar. A true result from vmg counts
            // as a mismatch here, so the first pair for which vmg returns true makes the whole
            // comparison false.
            if (vmg(vjx((NativeRecord02*)self, index), abar((NativeRecord02*)rowin, index))) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Casts the handle to RowBufferBase* and cleans it up through vll.
    /// </summary>
    internal static unsafe void DestroyCheckRowHandle(CheckRowHandle* self) {
        vll((RowBufferBase*)self);
    }
    /// <summary>
    /// Initializes the row in place through vlr and returns the same pointer, so the call can be
    /// chained or used as an expression.
    /// </summary>
    internal static unsafe CheckRow* InitCheckRow(CheckRow* self) {
        vlr((NativeRecord02*)self);
        return self;
    }
    internal static unsafe void DestroyCheckRow(CheckRow* self) {
        vmt((NativeRecord02*)self);
    }
    /// <summary>
    /// Allocates 224 bytes with usk, builds the filter control in that block with qgo, and stores
    /// the result in *ppObj. The same pattern repeats for each Create function below; only the
    /// block size and the build call change.
    /// </summary>
    internal static unsafe int CreateIMcDBElementFilterCtrl(IMcObject** ppObj) {
        Pelvira.DataServices.McDBElementFilterCtrl* memory = (Pelvira.DataServices.McDBElementFilterCtrl*)usk(224ul);
        Pelvira.DataServices.McDBElementFilterCtrl* created = null;
        try {
            // When usk returns null, the build step is skipped. created stays null, *ppObj
            // receives null and the function still returns 0, so callers must test the pointer and
            // not only the status.
            if (memory != null) {
                created = qgo(memory);
            }
        } catch {
            uvh((void*)memory);
            throw;
        }
        *ppObj = (IMcObject*)created;
        return 0;
    }
    /// <summary>
    /// Same allocate, build and release-on-throw sequence, with a 56-byte block and qip as the
    /// build call.
    /// </summary>
    internal static unsafe int CreateIMcMgdCaller(IMcObject** ppObj) {
        CMcMgdCaller* memory = (CMcMgdCaller*)usk(56ul);
        CMcMgdCaller* created = null;
        try {
            if (memory != null) {
                created = qip(memory);
            }
        } catch {
            uvh((void*)memory);
            throw;
        }
        *ppObj = (IMcObject*)created;
        return 0;
    }
    /// <summary>
    /// Same pattern with a 120-byte block and pyh. The block size has to match what pyh expects to
    /// fill, so it must change whenever that layout does.
    /// </summary>
    internal static unsafe int CreateIMcGanttBase(IMcObject** ppObj) {
        Pelvira.GanttChart.McGanttBase* memory = (Pelvira.GanttChart.McGanttBase*)usk(120ul);
        Pelvira.GanttChart.McGanttBase* created = null;
        try {
            if (memory != null) {
                created = pyh(memory);
            }
        } catch {
            uvh((void*)memory);
            throw;
        }
        *ppObj = (IMcObject*)created;
        return 0;
    }
    /// <summary>
    /// Same pattern with a 64-byte block built by pyo. The calendar factory below also uses 64
    /// bytes.
    /// </summary>
    internal static unsafe int CreateIMcGanttChart(IMcObject** ppObj) {
        Pelvira.GanttChart.McGanttChart* memory = (Pelvira.GanttChart.McGanttChart*)usk(64ul);
        Pelvira.GanttChart.McGanttChart* created = null;
        try {
            if (memory != null) {
                created = pyo(memory);
            }
        } catch {
            uvh((void*)memory);
            throw;
        }
        *ppObj = (IMcObject*)created;
        return 0;
    }
    internal static unsafe int CreateIMcGanttCalendar(IMcObject** ppObj) {
        Pelvira.GanttChart.McGanttCalendar* memory = (Pelvira.GanttChart.McGanttCalendar*)usk(64ul);
        Pelvira.GanttChart.McGanttCalendar* created = null;
        try {
            if (memory != null) {
                created = pzj(memory);
            }
        } catch {
            uvh((void*)memory);
            throw;
        }
        *ppObj = (IMcObject*)created;
        return 0;
    }
    /// <summary>
    /// Same pattern with an 80-byte block built by qkc. DestroySpecObjectsTreeControl above sends
    /// this object through uvi.
    /// </summary>
    internal static unsafe int CreateIMcSpecObjectsTreeControl(IMcObject** ppObj) {
        Pelvira.Symbols.Specification.McSpecObjectsTreeControl* memory = (Pelvira.Symbols.Specification.McSpecObjectsTreeControl*)usk(80ul);
        Pelvira.Symbols.Specification.McSpecObjectsTreeControl* created = null;
        try {
            if (memory != null) {
                created = qkc(memory);
            }
        } catch {
            uvh((void*)memory);
            throw;
        }
        *ppObj = (IMcObject*)created;
        return 0;
    }
    /// <summary>
    /// Same pattern with a 56-byte block built by qko.
    /// </summary>
    internal static unsafe int CreateIMcSpecProjectInteract(IMcObject** ppObj) {
        Pelvira.Symbols.Specification.McSpecProjectInteract* memory = (Pelvira.Symbols.Specification.McSpecProjectInteract*)usk(56ul);
        Pelvira.Symbols.Specification.McSpecProjectInteract* created = null;
        try {
            if (memory != null) {
                created = qko(memory);
            }
        } catch {
            uvh((void*)memory);
            throw;
        }
        *ppObj = (IMcObject*)created;
        return 0;
    }
    /// <summary>
    /// Same pattern with an 80-byte block built by qkw. DestroyTTRichEditControl above sends the
    /// result through uvi.
    /// </summary>
    internal static unsafe int CreateMcTTRichEditControl(IMcObject** ppObj) {
        Pelvira.Symbols.McTTRichEditControl* memory = (Pelvira.Symbols.McTTRichEditControl*)usk(80ul);
        Pelvira.Symbols.McTTRichEditControl* created = null;
        try {
            if (memory != null) {
                created = qkw(memory);
            }
        } catch {
            uvh((void*)memory);
            throw;
        }
        *ppObj = (IMcObject*)created;
        return 0;
    }
    /// <summary>
    /// The net area, path and point entities all share one cleanup: each is cast to CMcNetBase* and
    /// passed to php.
    /// </summary>
    internal static unsafe void DestroyNetAreaEntity(Pelvira.DataServices.CMcAreaEntity* self) {
        php((CMcNetBase*)self);
    }
    internal static unsafe void DestroyNetPathEntity(Pelvira.DataServices.CMcPathEntity* self) {
        php((CMcNetBase*)self);
    }
    internal static unsafe void DestroyNetPointEntity(Pelvira.DataServices.CMcPointEntity* self) {
        php((CMcNetBase*)self);
    }
    /// <summary>
    /// Has an empty body, so no notebook state is released. That matches the notebook entry points
    /// above, which store nothing.
    /// </summary>
    internal static unsafe void DestroyNotebook(IMcNotebook* self) {
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AtlStringNotEquals(AtlString* str1, char* psz2) {
        return vlu(str1, psz2) != 0;
    }
    /// <summary>
    /// Treats the handle as one 8-byte pointer slot and clears it to zero. NodePointerIsSet-style
    /// checks and GetNodePointerTarget then see it as empty.
    /// </summary>
    internal static unsafe NativeSharedHandle* InitNodePointer(NativeSharedHandle* self) {
        *(long*)self = 0L;
        return self;
    }
    /// <summary>
    /// Prepares the slot to receive a new node pointer through an out-parameter, and returns its
    /// address typed as IXMLDOMNode**.
    /// </summary>
    internal static unsafe MSXML2.IXMLDOMNode** NodePointerAddress(NativeSharedHandle* self) {
        // quc sees the current contents before the slot is zeroed on the next line. Reversing the
        // two steps would hand quc a zero and lose the old pointer.
        quc(self);
        *(long*)self = 0L;
        return (MSXML2.IXMLDOMNode**)self;
    }
    /// <summary>
    /// Returns the stored node pointer. An empty slot is reported through _com_issue_error with a
    /// fixed code instead of returning null, so callers never get a null back from this method.
    /// </summary>
    internal static unsafe MSXML2.IXMLDOMNode* GetNodePointerTarget(NativeSharedHandle* self) {
        MSXML2.IXMLDOMNode* node = *(MSXML2.IXMLDOMNode**)self;
        if (node == null) {
            _com_issue_error(-2147467261);
        }
        return node;
    }
    /// <summary>
    /// Does the same 8-byte zeroing as InitNodePointer, for the named-node-map slot.
    /// </summary>
    internal static unsafe ContextHandle* InitNamedNodeMapPointer(ContextHandle* self) {
        *(long*)self = 0L;
        return self;
    }
    /// <summary>
    /// Mirrors NodePointerAddress: que is called on the old value, then the slot is cleared and its
    /// address is returned for an out-parameter.
    /// </summary>
    internal static unsafe MSXML2.IXMLDOMNamedNodeMap** NamedNodeMapPointerAddress(ContextHandle* self) {
        que(self);
        *(long*)self = 0L;
        return (MSXML2.IXMLDOMNamedNodeMap**)self;
    }
    /// <summary>
    /// As with GetNodePointerTarget, an empty slot goes to _com_issue_error rather than returning
    /// null.
    /// </summary>
    internal static unsafe MSXML2.IXMLDOMNamedNodeMap* GetNamedNodeMapTarget(ContextHandle* self) {
        MSXML2.IXMLDOMNamedNodeMap* map = *(MSXML2.IXMLDOMNamedNodeMap**)self;
        if (map == null) {
            _com_issue_error(-2147467261);
        }
        return map;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool NamedNodeMapPointerIsSet(ContextHandle* self) {
        return *(long*)self != 0L;
    }
    /// <summary>
    /// Copies the 8-byte pointer value from cp into self, then calls qtk on self.
    /// </summary>
    internal static unsafe NativeValueHandle* AssignHandle(NativeValueHandle* self, NativeValueHandle* cp) {
        *(long*)self = *(long*)cp;
        // This runs after the copy, so qtk acts on the newly copied value. Nothing is done here
        // with the value that self held before.
        qtk(self);
        return self;
    }
    /// <summary>
    /// Returns the element pointer, with the same _com_issue_error path for an empty slot as the
    /// other target getters.
    /// </summary>
    internal static unsafe MSXML2.IXMLDOMElement* GetElementTarget(NativeValueHandle* self) {
        MSXML2.IXMLDOMElement* element = *(MSXML2.IXMLDOMElement**)self;
        if (element == null) {
            _com_issue_error(-2147467261);
        }
        return element;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ElementPointerIsSet(NativeValueHandle* self) {
        return *(long*)self != 0L;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe System.Windows.Forms.Design.IWindowsFormsEditorService GetEditorService(EditorServiceHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        // Converting IntPtr.Zero to GCHandle throws InvalidOperationException. A slot that was
        // zeroed by a Free routine therefore fails here instead of reaching a released handle.
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        return (System.Windows.Forms.Design.IWindowsFormsEditorService)gcHandle.Target;
    }
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe NodeListHandle* InitNodeListHandle(NodeListHandle* handle) {
        // GCHandle.Alloc with no type gives a Normal handle. It keeps the target alive against
        // garbage collection without pinning it. The target starts as null and is filled later by
        // SetNodeList.
        System.IntPtr ptr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = ptr.ToInt64();
        return handle;
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeNodeListHandle(NodeListHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Free();
        *(long*)handle = 0L;
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe NodeListHandle* SetNodeList(NodeListHandle* handle, System.Xml.XmlNodeList t) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Target = t;
        return handle;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe System.Xml.XmlNodeList GetNodeList(NodeListHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        return (System.Xml.XmlNodeList)gcHandle.Target;
    }
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe DocumentHandle* InitDocumentHandle(DocumentHandle* handle) {
        System.IntPtr ptr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = ptr.ToInt64();
        return handle;
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeDocumentHandle(DocumentHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Free();
        *(long*)handle = 0L;
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe DocumentHandle* SetDocument(DocumentHandle* handle, System.Xml.XmlDocument t) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Target = t;
        return handle;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe System.Xml.XmlDocument GetDocument(DocumentHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        return (System.Xml.XmlDocument)gcHandle.Target;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe System.Xml.XmlDocument DocumentFromHandle(DocumentHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        return (System.Xml.XmlDocument)gcHandle.Target;
    }
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe NetDbCtlHandle* InitNetDbCtlHandle(NetDbCtlHandle* handle) {
        System.IntPtr ptr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = ptr.ToInt64();
        return handle;
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeNetDbCtlHandle(NetDbCtlHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Free();
        *(long*)handle = 0L;
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe NetDbCtlHandle* SetNetDbCtl(NetDbCtlHandle* handle, Pelvira.DataServices.INetDbCtl t) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Target = t;
        return handle;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe Pelvira.DataServices.INetDbCtl GetNetDbCtl(NetDbCtlHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        return (Pelvira.DataServices.INetDbCtl)gcHandle.Target;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe DbElementFilterHandle* InitDbElementFilterHandle(DbElementFilterHandle* handle) {
        System.IntPtr ptr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = ptr.ToInt64();
        return handle;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeDbElementFilterHandle(DbElementFilterHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Free();
        *(long*)handle = 0L;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe DbElementFilterHandle* SetDbElementFilter(DbElementFilterHandle* handle, Pelvira.DataServices.McNetDBElementFilterCtrl t) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Target = t;
        return handle;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe Pelvira.DataServices.McNetDBElementFilterCtrl GetDbElementFilter(DbElementFilterHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        return (Pelvira.DataServices.McNetDBElementFilterCtrl)gcHandle.Target;
    }
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe XmlElementHandle* InitXmlElementHandle(XmlElementHandle* handle) {
        System.IntPtr ptr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = ptr.ToInt64();
        return handle;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeXmlElementHandle(XmlElementHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Free();
        *(long*)handle = 0L;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe XmlElementHandle* SetXmlElement(XmlElementHandle* handle, System.Xml.XmlElement t) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Target = t;
        return handle;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe System.Xml.XmlElement GetXmlElement(XmlElementHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        return (System.Xml.XmlElement)gcHandle.Target;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe DialogHandle2* InitDialogHandle(DialogHandle2* handle) {
        System.IntPtr ptr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = ptr.ToInt64();
        return handle;
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeDialogHandle(DialogHandle2* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Free();
        *(long*)handle = 0L;
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe DialogHandle2* SetDialog(DialogHandle2* handle, Pelvira.DataServices.IMgdDialog t) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Target = t;
        return handle;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe Pelvira.DataServices.IMgdDialog GetDialog(DialogHandle2* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        return (Pelvira.DataServices.IMgdDialog)gcHandle.Target;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe Pelvira.DataServices.IMgdDialog DialogFromHandle(DialogHandle2* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        return (Pelvira.DataServices.IMgdDialog)gcHandle.Target;
    }
    /// <summary>
    /// Unlike the other Init routines, this one allocates the GCHandle with the calculator t
    /// already as its target. Get returns t right after Init, with no Set needed.
    /// </summary>
    internal static unsafe CalculatorHandle2* InitCalculatorHandle(CalculatorHandle2* handle, Pelvira.DataServices.IMgdCalculator t) {
        // If t is null this still allocates a valid Normal handle with a null target, which
        // matches the state the other Init routines create.
        System.IntPtr ptr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(t);
        *(long*)handle = ptr.ToInt64();
        return handle;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeCalculatorHandle(CalculatorHandle2* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Free();
        *(long*)handle = 0L;
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe CalculatorHandle2* SetCalculator(CalculatorHandle2* handle, Pelvira.DataServices.IMgdCalculator t) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Target = t;
        return handle;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe Pelvira.DataServices.IMgdCalculator GetCalculator(CalculatorHandle2* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        return (Pelvira.DataServices.IMgdCalculator)gcHandle.Target;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe Pelvira.DataServices.IMgdCalculator CalculatorFromHandle(CalculatorHandle2* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        return (Pelvira.DataServices.IMgdCalculator)gcHandle.Target;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe SpecTreeHandle* InitSpecTreeHandle(SpecTreeHandle* handle) {
        System.IntPtr ptr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = ptr.ToInt64();
        return handle;
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeSpecTreeHandle(SpecTreeHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Free();
        *(long*)handle = 0L;
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe SpecTreeHandle* SetSpecTree(SpecTreeHandle* handle, Pelvira.Symbols.Specification.INetSpecObjectsTreeControl t) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Target = t;
        return handle;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe Pelvira.Symbols.Specification.INetSpecObjectsTreeControl GetSpecTree(SpecTreeHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        return (Pelvira.Symbols.Specification.INetSpecObjectsTreeControl)gcHandle.Target;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe Pelvira.Symbols.Specification.INetSpecObjectsTreeControl SpecTreeFromHandle(SpecTreeHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        return (Pelvira.Symbols.Specification.INetSpecObjectsTreeControl)gcHandle.Target;
    }
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe SpecCallbackHandle* InitSpecCallbackHandle(SpecCallbackHandle* handle) {
        System.IntPtr ptr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = ptr.ToInt64();
        return handle;
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeSpecCallbackHandle(SpecCallbackHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Free();
        *(long*)handle = 0L;
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe SpecCallbackHandle* SetSpecCallback(SpecCallbackHandle* handle, Pelvira.Symbols.Specification.McSpecObjectsTreeCallBack t) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Target = t;
        return handle;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe Pelvira.Symbols.Specification.McSpecObjectsTreeCallBack GetSpecCallback(SpecCallbackHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        return (Pelvira.Symbols.Specification.McSpecObjectsTreeCallBack)gcHandle.Target;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe SpecInteractHandle* InitSpecInteractHandle(SpecInteractHandle* handle) {
        System.IntPtr ptr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = ptr.ToInt64();
        return handle;
    }
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeSpecInteractHandle(SpecInteractHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Free();
        *(long*)handle = 0L;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe SpecInteractHandle* SetSpecInteract(SpecInteractHandle* handle, Pelvira.Symbols.Specification.INetSpecProjectInteract t) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Target = t;
        return handle;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe Pelvira.Symbols.Specification.INetSpecProjectInteract GetSpecInteract(SpecInteractHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        return (Pelvira.Symbols.Specification.INetSpecProjectInteract)gcHandle.Target;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe Pelvira.Symbols.Specification.INetSpecProjectInteract SpecInteractFromHandle(SpecInteractHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        return (Pelvira.Symbols.Specification.INetSpecProjectInteract)gcHandle.Target;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe RichEditControlHandle* InitRichEditControlHandle(RichEditControlHandle* handle) {
        System.IntPtr ptr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = ptr.ToInt64();
        return handle;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeRichEditControlHandle(RichEditControlHandle* handle) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Free();
        *(long*)handle = 0L;
    }
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe RichEditControlHandle* SetRichEditControl(RichEditControlHandle* handle, Pelvira.Symbols.INetTTRichEditControl t) {
        nint ptr = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
        gcHandle.Target = t;
        return handle;
    }
}
