  /*
   * Fills objects from a stored tree of elements and attributes, and leaves the actual reading of
   * names, attributes and children to subclasses through the abstract hooks. The typed Serialize
   * overloads read one named attribute and parse it with the configured culture. When the
   * attribute is absent, they fall back to a default unless KeepOldValues is set. OpenElement and
   * CloseElement keep a stack of current elements. SerializeObject opens a child element, resolves
   * and creates the target type, and fills collections or arrays. It then hands this reader to the
   * object's own Serialize, so nested reads run against the opened element. Every object produced
   * is appended to a list, so a later Reference read can return it by position, and Start empties
   * that list.
   */
  using System;
  using System.Drawing;
  using System.Reflection;
  using System.Collections;
  using System.Globalization;
  using System.ComponentModel;

  namespace DravoTec.Designer {

  /// <summary>
  /// Subclasses supply the element access; this class only decides what to read, in which order,
  /// and how to turn text into values.
  /// </summary>
  internal abstract class PersistenceBase : IPersistBase {
    protected abstract string			ReadAttribute(string name);
    protected abstract object			TransformObject(object obj);
    protected abstract void				EndObject(object obj);

    protected abstract string			GetItemName(object item);
    protected abstract object			ReadElement(string name);
    protected abstract void				ReleaseItem(object obj);
    protected abstract string			ReadNamedValue(string name);
    protected abstract IEnumerable	EnumerateChildren();

    /// <summary>
    /// Assembly used to resolve type names; an element naming its own assembly replaces it for that
    /// element, and the previous one is kept on assembliesStack.
    /// </summary>
    Assembly						assembly;
    /// <summary>
    /// Passed to every CreateObject call; set once from the root's assembly and never swapped.
    /// </summary>
    Assembly						assemblyTarget;
    /// <summary>
    /// Root namespace plus a trailing dot, prefixed to type names given explicitly by the caller.
    /// </summary>
    string							nameSpaceDefault;
    Stack						    assembliesStack;
    PersFlags						flags;
    int								fileContents;
    int								fileVersion;
    EventHandler					createObjectDelegate;
    NullPersistence					rootCollection;
    CultureInfo						culture;
    string                          path;
    Stack							objectStack;
    /// <summary>
    /// Every object SerializeObject returns from a non-reference read, in completion order; a
    /// Reference attribute holds an index into this list.
    /// </summary>
    ArrayList						objects;

    protected PersistenceBase() : this(null, null) {
    }

    /// <summary>
    /// A null culture means the current culture. With a root of type DravoTec.Designer.Form,
    /// nameSpaceDefault becomes "DravoTec.Designer.", so a requested type "Panel" resolves as
    /// "DravoTec.Designer.Panel".
    /// </summary>
    protected PersistenceBase(object root, CultureInfo culture) {
      if (culture == null)
        this.culture = CultureInfo.CurrentCulture;
      else
        this.culture = culture;

      if (root != null) {
        Type type = root.GetType();
        nameSpaceDefault = type.Namespace;
        nameSpaceDefault += ".";
        assembly = type.Assembly;
        assemblyTarget = assembly;
      }

      // Default flags keep existing field values when an attribute is missing.
      this.flags = PersFlags.KeepOldValues | PersFlags.User;
      objectStack = new Stack();
      objects = new ArrayList();
      assembliesStack = new Stack();
    }

    /// <summary>
    /// Only resets the reference list; the arguments are not used here.
    /// </summary>
    public virtual bool Start(object root, string nameSpace, PersFlags flags) {
      objects.Clear();
      return true;
    }

    public virtual void ReleaseAllItems() {
      // Walks the element stack from top to bottom without popping, handing each element back to
      // the subclass.
      foreach (object obj in objectStack) {
        if (obj != null)
          ReleaseItem(obj);
      }
    }

    public void Dispose() {
      ReleaseAllItems();
      if (rootCollection != null)
        rootCollection.Dispose();
    }

    protected CultureInfo GetCulture() {
      return culture;
    }

    protected string CurrentElementPath() {
      return path;
    }

    /// <summary>
    /// Shared pattern of the scalar overloads: a missing attribute returns false and leaves val
    /// alone under KeepOldValues, otherwise sets the default; a present one is parsed and returns
    /// true.
    /// </summary>
    public bool Serialize(string name, ref bool val, bool defval) {
      string valStr = ReadAttribute(name);

      if (valStr == null) {
        if (!((flags & PersFlags.KeepOldValues) != 0))
          val = defval;
        return false;
      }

      DateConverter.ParseBool(valStr, out val);
      return true;
    }

    bool IPersistBase.Serialize(string name, ref int val, int defval) {
      string valStr = ReadAttribute(name);
      if (valStr == null) {
        if (!((flags & PersFlags.KeepOldValues) != 0))
            val = defval;
        return false;
      }

      // Parse errors from Int32.Parse propagate to the caller; nothing here catches them.
      val = Int32.Parse(valStr, culture);
      return true;
    }

    bool IPersistBase.Serialize(string name, ref short val, short defval) {
      string valStr = ReadAttribute(name);
      if (valStr == null) {
        if (!((flags & PersFlags.KeepOldValues) != 0))
            val = defval;
        return false;
      }

      val = Int16.Parse(valStr, culture);
      return true;
    }

    bool IPersistBase.Serialize(string name, ref double val, double defval) {
      string valStr = ReadAttribute(name);

      if (valStr == null) {
        if (!((flags & PersFlags.KeepOldValues) != 0))
            val = defval;
        return false;
      }

      // Parsing honours the culture: "1,5" gives 1.5 under de-DE but 15 under en-US, where the
      // comma is read as a group separator.
      val = Double.Parse(valStr, culture);
      return true;
    }

    bool IPersistBase.Serialize(string name, ref float val, float defval) {
      string valStr = ReadAttribute(name);

      if (valStr == null) {
        if (!((flags & PersFlags.KeepOldValues) != 0))
            val = defval;
        return false;
      }

      val = Single.Parse(valStr, culture);
      return true;
    }

    /// <summary>
    /// Without KeepOldValues a missing attribute clears the string to null.
    /// </summary>
    public bool Serialize(string name, ref string val) {
      string valStr = ReadAttribute(name);
      if (valStr == null) {
        if (!((flags & PersFlags.KeepOldValues) != 0))
          val = null;
        return false;
      }

      val = valStr;
      return true;
    }

    bool IPersistBase.Serialize(string name, ref Color val) {
      string valStr = ReadAttribute(name);

      if (valStr == null) {
        if (!((flags & PersFlags.KeepOldValues) != 0))
          val = Color.Empty;
        return false;
      }

      val = DateConverter.ParseColor(valStr);
      return true;
    }

    bool IPersistBase.Serialize(string name, ref Point val) {
      string valStr = ReadAttribute(name);

      if (valStr == null) {
        if (!((flags & PersFlags.KeepOldValues) != 0))
          val = Point.Empty;
        return false;
      }

      val = DateConverter.ParsePoint(valStr);
      return true;
    }

    /// <summary>
    /// The attribute holds an image file name; the previous image is disposed before the file is
    /// loaded in its place.
    /// </summary>
    bool IPersistBase.Serialize(string name, ref Image val) {
      string fileName = null;

      if (!Serialize(name, ref fileName))
        return false;

      if (val != null)
        val.Dispose();
      val = Image.FromFile(fileName);
      return false;
    }

    /// <summary>
    /// A font is stored as a child element whose attributes start from the current font's values.
    /// </summary>
    bool IPersistBase.Serialize(string name, ref Font val) {
      String fontName = null;
      float fontSize = 0;
      bool fontBold = false, fontItalic = false, fontUnderline = false, fontStrikeout = false;

      // No element means val stays unchanged.
      if (!OpenElement(name))
        return false;

      fontSize = 8;
      if (val == null) {
        fontName = "Arial";
      } else {
        fontName = val.Name;
        fontSize = val.Size;
        fontBold = val.Bold;
        fontItalic = val.Italic;
        fontUnderline = val.Underline;
        fontStrikeout = val.Strikeout;
      }

      // Example: the current font is Tahoma 10 bold, and the element has only Size="12". With
      // KeepOldValues the result is Tahoma 12 Bold; without it, the missing values fall to their
      // defaults and the result is Arial 12 Regular.
      Serialize("Name", ref fontName);
      if (fontName == null)
        fontName = "Arial";

      ((IPersistBase)this).Serialize("Size", ref fontSize, 8f);
      Serialize("Bold", ref fontBold, false);
      Serialize("Italic", ref fontItalic, false);
      Serialize("Underline", ref fontUnderline, false);
      Serialize("Strikeout", ref fontStrikeout, false);
      FontStyle fontStyle = FontStyle.Regular;
      if (fontBold)
        fontStyle |= FontStyle.Bold;
      if (fontItalic)
        fontStyle |= FontStyle.Italic;
      if (fontUnderline)
        fontStyle |= FontStyle.Underline;
      if (fontStrikeout)
        fontStyle |= FontStyle.Strikeout;

      val = new Font(fontName, fontSize, fontStyle, GraphicsUnit.Point);
      // The element opened above must be popped on this path, so the open and close calls stay
      // paired.
      CloseElement();
      return true;
    }

    /// <summary>
    /// valType is both the current value and the source of the enum type; parsing ignores case.
    /// </summary>
    public System.Enum SerializeEnum(string name, System.Enum valType, System.Enum defVal) {
      string valStr = ReadAttribute(name);

      if (valStr == null) {
        if ((flags & PersFlags.KeepOldValues) != 0)
          return valType;
        return defVal;
      }

      return (System.Enum)(System.Enum.Parse(valType.GetType(), valStr, true));
    }

    System.Enum IPersistBase.Serialize(string name, System.Enum valType, System.Enum defVal) {
      return SerializeEnum(name, valType, defVal);
    }

    public object Serialize(string name, object obj, string typeStr, ObjFlags flags) {
      return SerializeObject(name, obj, typeStr, flags);
    }

    PersFlags IPersistBase.Flags {
      get {
        return flags;
      }
      set {
        flags = value;
      }
    }

    int IPersistBase.FileContents {
      get {
        return fileContents;
      }
      set {
        fileContents = value;
      }
    }

    int IPersistBase.FileVersion {
      get {
        return fileVersion;
      }
      set {
        fileVersion = value;
      }
    }

    CultureInfo IPersistBase.Culture {
      get {
        return culture;
      }
      set {
        culture = value;
      }
    }

    /// <summary>
    /// True only when the attribute is present, whatever its text.
    /// </summary>
    public bool CanSerialize(string name) {
      return (ReadAttribute(name) != null);
    }

    EventHandler IPersistBase.CreateObjectDelegate {
      get {
        return createObjectDelegate;
      }
      set {
        createObjectDelegate = value;
      }
    }

    /// <summary>
    /// Pushes only when both ReadElement and TransformObject give an object, so CloseElement must
    /// be called only after a true result.
    /// </summary>
    public bool OpenElement(string name) {
      object next = ReadElement(name);

      if (next == null) return false;

      object obj = TransformObject(next);

      if (obj == null) return false;

      objectStack.Push(obj);
      return true;
    }

    public void CloseElement() {
      object obj = objectStack.Pop();
      EndObject(obj);
    }

    /// <summary>
    /// Two modes. Lists implementing IListPersist have existing items filled in place by index;
    /// other collections are cleared and rebuilt from their ITEM children.
    /// </summary>
    private object DeserializeCollection(object objVal, Type objType, ObjFlags flags) {
      IListPersist listPersist = objVal as IListPersist;
      ObjFlags itemFlags = 0;

      if ((flags & ObjFlags.External) != 0)
        itemFlags = ObjFlags.External;

      if (listPersist != null) {
        string[] indexes;
        // Each ITEM child carries one value per index name. With names {"row","col"} and row="2"
        // col="3", the item filled is ItemFromIndex([2,3]).
        int dims = listPersist.GetIndexes(out indexes);
        int[] indexArr = new int[dims];

        foreach (object next in EnumerateChildren()) {
          string name = GetItemName(next);

          if (String.Compare(name, "ITEM", true, culture) != 0)
            continue;

          object itemElement = TransformObject(next);

          int i = 0;
          foreach (string indexer in indexes) {
            string sVal = ReadNamedValue(indexer);
            if (sVal == null)
              break;
            indexArr[i++] = Int32.Parse(sVal, culture);
          }

          // A child missing any index value is skipped but still ended.
          if (i == dims) {
            object item = listPersist.ItemFromIndex(indexArr);
            SerializeObject(null, item, null, itemFlags);
          }

          EndObject(itemElement);
        }
        return objVal;
      }

      if (objType == null)
        objType = objVal.GetType();

      Type valueType = null;
      // Without ItemType, the element type comes from the collection's Item property, and a
      // collection lacking one is returned untouched. With ItemType, valueType stays null and each
      // item's type comes from its own stored type value.
      if ((flags & ObjFlags.ItemType) == 0) {
        PropertyInfo prop = objType.GetProperty("Item");
        if (prop == null) return objVal;
        valueType = prop.PropertyType;
      }

      // Clearing first makes the stored items replace, not extend, the current contents.
      TypeSerializationHelper.TryClear(objVal);

      foreach (object next in EnumerateChildren()) {
        string name = GetItemName(next);

        if (String.Compare(name, "ITEM", true, culture) != 0)
          continue;

        object itemElement = TransformObject(next);
        object item = null;

        // Simple element types are converted from the item's unnamed value by their TypeConverter,
        // using the reader's culture.
        if (valueType != null && TypeSerializationHelper.IsSimpleType(valueType)) {
          TypeConverter converter = TypeDescriptor.GetConverter(valueType);
          string text = ReadAttribute(null);
          item = converter.ConvertFrom(null, culture, text);
        } else {
          if (valueType != null)
            item = TypeSerializationHelper.CreateObject(valueType, createObjectDelegate, assemblyTarget);
          item = SerializeObject(null, item, null, itemFlags);
        }

        // Items that resolve to null are not added.
        if (item != null)
          TypeSerializationHelper.TryAdd(objVal, item);

        EndObject(itemElement);
      }
      return objVal;
    }

    /// <summary>
    /// Reads every child, whatever its name; returns the input unchanged if it is not an array.
    /// </summary>
    private object DeserializeArray(object objVal) {
      int maxIndex = -1;
      Array array = objVal as Array;

      if (array == null) return objVal;

      Type elementType = array.GetType().GetElementType();
      ArrayList items = new ArrayList();
      ArrayList positions = new ArrayList();

      foreach (object next in EnumerateChildren()) {
        object itemElement = TransformObject(next);
        int index;

        // A missing or non-numeric index attribute counts as index 0.
        try {
          index = Int32.Parse(ReadNamedValue("index"), culture);
        } catch (FormatException) {
          index = 0;
        } catch (ArgumentNullException) {
          index = 0;
        }

        if (index > maxIndex)
          maxIndex = index;

        positions.Add(index);
        object item = null;

        if (TypeSerializationHelper.IsSimpleType(elementType)) {
          TypeConverter converter = TypeDescriptor.GetConverter(elementType);
          string text = ReadAttribute(null);
          item = converter.ConvertFrom(null, culture, text);
        } else {
          // An existing element at that index is filled in place; otherwise a new one is created.
          if (index < array.Length)
            item = array.GetValue(index);
          if (item == null)
            item = TypeSerializationHelper.CreateObject(elementType, createObjectDelegate, assemblyTarget);
          item = SerializeObject(null, item, null, ObjFlags.NoName);
        }

        items.Add(item);
        EndObject(itemElement);
      }

      // The array grows to fit the largest index. A length-2 array with items at 0 and 4 becomes
      // length 5: old values are copied, and slots 2 and 3 keep their defaults.
      if (maxIndex >= array.Length) {
        Array newArray = Array.CreateInstance(elementType, maxIndex + 1);
        array.CopyTo(newArray, 0);
        array = newArray;
        objVal = array;
      }

      int i = 0;
      foreach (object item in items) {
        array.SetValue(item, (int)positions[i]);
        i++;
      }
      return objVal;
    }

    /// <summary>
    /// Central entry point: the ObjFlags choose between a reference lookup, reading a named child
    /// element, or reading in the current element (PrefixName, NoName).
    /// </summary>
    private object SerializeObject(string name, object objVal, string objTypeStr, ObjFlags flags) {
      Type objType = null;
      IPersistable obj;
      string localName;
      int refID = 0;
      bool elementOpened = false;
      bool assemblyPushed = false;

      // The attribute holds an index into objects. An unparsable or out-of-range index returns
      // objVal unchanged, and nothing is appended.
      if ((flags & ObjFlags.Reference) != 0) {

        localName = ReadAttribute(name);

        if (int.TryParse(localName, out refID)) {
          if (refID < objects.Count) return objects[refID];
        }
        return objVal;
      }

      if ((flags & (ObjFlags.PrefixName | ObjFlags.NoName)) == 0) {
        if (name != null && !OpenElement(name)) {
          // When a named element is missing and old values are not kept, an IPersistable object is
          // reset through a NullPersistence. The object is still appended to objects, so it takes
          // a reference index like a read object.
          if (objVal != null && (this.flags & PersFlags.KeepOldValues) == 0) {
            obj = objVal as IPersistable;
            if (obj != null) {
              if (rootCollection == null)
                rootCollection = new NullPersistence(0);
              obj.Serialize(false, rootCollection);
            }
          }
          objects.Add(objVal);
          return objVal;
        }
        elementOpened = (name != null);
      }

      // A caller-given type name is relative to the root namespace. Otherwise the type and
      // assembly come from the stored values, and the assembly switch lasts until the restore
      // below.
      if (objTypeStr != null) {
        objTypeStr = nameSpaceDefault + objTypeStr;
      } else {
        objTypeStr = ReadNamedValue("type");
        string assemblyName = ReadNamedValue("assembly");
        if (objTypeStr != null && assemblyName != null) {
          assembliesStack.Push(assembly);
          assembly = TypeSerializationHelper.LoadAssembly(assemblyName, (this.flags & PersFlags.FullName) != 0);
          assemblyPushed = true;
          // An existing object whose full type name differs from the stored one is discarded so a
          // matching object is created.
          if (objVal != null && objVal.GetType().FullName != objTypeStr)
            objVal = null;
        }
      }

      bool readContents = true;

      // An existing object is filled in place only under KeepOldValues; objType stays null, so
      // DeserializeCollection falls back to objVal's own type. Otherwise a resolvable, fillable
      // type yields a fresh object.
      if (objVal != null && (this.flags & PersFlags.KeepOldValues) != 0) {
        objType = null;
      } else if (objTypeStr == null && objVal == null) {
        readContents = false;
      } else {
        objType = TypeSerializationHelper.ResolveType(assembly, objTypeStr);
        if (objType == null || !TypeSerializationHelper.CanFill(objType)) {
          readContents = false;
        } else {
          objVal = TypeSerializationHelper.CreateObject(objType, createObjectDelegate, assemblyTarget);
          if (objVal == null)
            readContents = false;
        }
      }

      if (readContents) {
        if ((flags & ObjFlags.Collection) != 0)
          objVal = DeserializeCollection(objVal, objType, flags);
        else if ((flags & ObjFlags.Array) != 0)
          objVal = DeserializeArray(objVal);

        obj = objVal as IPersistable;
        if (obj != null) {
          string oldPath = null;
          // With PrefixName the object reads from the current element, and path is extended by
          // name for the duration. Subclasses can see the path through CurrentElementPath.
          if ((flags & ObjFlags.PrefixName) != 0) {
            oldPath = path;
            if (oldPath == null)
              path = name;
            else
              path += name;
          }

          // Nested SerializeObject calls made here append first, so a parent with two child
          // objects ends with the children at indexes 0 and 1 and itself at 2.
          obj.Serialize(false, this);

          if ((flags & ObjFlags.PrefixName) != 0)
            path = oldPath;
        }
      }

      if (elementOpened)
        CloseElement();

      // Restores the assembly in force before this element named its own.
      if (assemblyPushed)
        assembly = (Assembly)assembliesStack.Pop();

      objects.Add(objVal);
      return objVal;
    }
  }

}
