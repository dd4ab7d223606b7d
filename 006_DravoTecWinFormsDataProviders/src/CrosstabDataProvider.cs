/*
 * Pivots the records of an inner data provider into a crosstab for a chart. Each record's column
 * heading becomes a series index, its row heading (or a separator-joined composite of several)
 * becomes a point index, and its value field becomes the point's number. The inner provider is
 * detected lazily from DataSource, and its DataChanged event is forwarded to this object's
 * subscribers. A caller first runs TransformFieldMap, which validates the suggested map, records
 * field types and returns a map of virtual fields. It then iterates with MoveNext and reads
 * Current, which updates shared per-record state and returns this object; PostColumnItems finally
 * turns the collected series keys into named columns and clears them.
 */
namespace DravoTec.WinForms.DataProviders {
	using System;
	using System.Globalization;
	using System.Collections;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Text;
	using DravoTec.WinForms;
	using DravoTec.WinForms.DataProviders;
	using DravoTec.WinForms.Internal;
	using System.Diagnostics.CodeAnalysis;

	[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
	[TypeConverter(typeof(DravoTec.WinForms.Internal.InstanceDescriptorConverter))]
	public class CrosstabDataProvider : IDataProviderEx {
		/// <summary>
		/// Used both to parse string values into numbers and to format row-heading parts; the
		/// constructor sets en-US.
		/// </summary>
		private CultureInfo culture;
		/// <summary>
		/// Format string for DateTime row-heading parts in a composite label; null gives the
		/// culture's general format.
		/// </summary>
		private string dateFormat;
		private object innerDataSource;
		/// <summary>
		/// Inner provider detected from innerDataSource; null until first detection and set back to
		/// null when a different source is assigned.
		/// </summary>
		private IDataProvider dataProvider;
		/// <summary>
		/// Inserted between non-null row-heading parts only when the label already has text, so a
		/// skipped null part adds no separator.
		/// </summary>
		private string valueSeparator;
		/// <summary>
		/// Holds the number converted from the Value field of the current record; left unchanged
		/// when that field is null.
		/// </summary>
		internal double fromValue;
		/// <summary>
		/// Holds the number from the FromValue field, or 0.0 when no FromValue field is mapped.
		/// </summary>
		internal double valueNumber;
		internal object currentRowKey;
		private string labelValue;
		/// <summary>
		/// Point and series indices of the current record, -1 before the first record; read through
		/// IDataProviderEx.Points and Series.
		/// </summary>
		internal int pointIndex;
		internal int seriesIndex;
		/// <summary>
		/// Maps each distinct column heading (DBNull.Value for null) to its series index in
		/// first-seen order; kept across rewinds and cleared only by PostColumnItems.
		/// </summary>
		private Hashtable series;
		/// <summary>
		/// Maps row keys to point indices in first-seen order; unused when CompressedXValues
		/// applies.
		/// </summary>
		private Hashtable points;
		/// <summary>
		/// For CompressedXValues, maps each column heading to the last point index handed out in
		/// that series.
		/// </summary>
		private Hashtable seriesPerName;
		/// <summary>
		/// Type codes recorded by InitializeFieldTypes to convert Value and FromValue to double;
		/// TypeCode.Empty until set, which converts to 0.0.
		/// </summary>
		private TypeCode valueType;
		private TypeCode fromValueType;
		/// <summary>
		/// Set once a second RowHeading field is found; row keys then become a composite string
		/// label.
		/// </summary>
		private bool multipleRowHeadings;
		/// <summary>
		/// Property type of the first RowHeading field; decides between XValue and Label and types
		/// that virtual field.
		/// </summary>
		private Type rowHeadingType;
		private FieldMapCollection fieldMapCollection;
		/// <summary>
		/// Column name used for the series whose heading was null; defaults to the resource string
		/// keyed Other.
		/// </summary>
		private string nullColumnHeading;
		/// <summary>
		/// Per-record flags reset at the start of Current: isEmpty when Value is null or DBNull,
		/// hasNullValues when a mapped FromValue is.
		/// </summary>
		internal bool isEmpty;
		internal bool hasNullValues;
		/// <summary>
		/// Set by ValidateFieldMap when the map has a FromValue field; adds a fifth virtual field.
		/// </summary>
		private bool hasFromValue;
		/// <summary>
		/// Handler built once in the constructor and used both to attach to and detach from the
		/// inner provider.
		/// </summary>
		private DataChangedEventHandler dataChanged;
		private RowHeadingSettings rowHeadingSettings;
		private bool forceRandomData;
		/// <summary>
		/// Backing delegate shared by the private DataChanged event and the
		/// IDataProvider.DataChanged event.
		/// </summary>
		private DataChangedEventHandler dataChangedEvent;

		public CrosstabDataProvider() {
			culture = new CultureInfo("en-US");
			dateFormat = null;
			rowHeadingSettings = RowHeadingSettings.Auto;
			dataProvider = null;
			fieldMapCollection = null;
			valueSeparator = null;
			fromValue = 0.0;
			valueNumber = 0.0;
			currentRowKey = null;
			labelValue = null;
			pointIndex = -1;
			seriesIndex = -1;
			series = new Hashtable();
			points = new Hashtable();
			seriesPerName = new Hashtable();
			multipleRowHeadings = false;
			nullColumnHeading = ResourceStrings.GetString("Other");
			isEmpty = false;
			hasNullValues = false;
			hasFromValue = false;
			dataChanged = new DataChangedEventHandler(this.OnDataChanged);
		}
		public CrosstabDataProvider(object dataSource)
			: this() {
			this.DataSource = dataSource;
		}
		[DefaultValue(null)]
		public string DateFormat {
			get { return dateFormat; }
			set { dateFormat = value; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CultureInfo Culture {
			get { return culture; }
			set { culture = value; }
		}
		[DefaultValue(RowHeadingSettings.Auto)]
		public RowHeadingSettings RowHeadingSettings {
			get { return rowHeadingSettings; }
			set { rowHeadingSettings = value; }
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string NullColumnHeading {
			get { return nullColumnHeading; }
			set { nullColumnHeading = value; }
		}
		public object DataSource {
			get {
				// Reading also runs detection, so a getter call can create the inner provider and
				// attach the handler.
				OnDataSourceChanged(innerDataSource);
				return innerDataSource;
			}
			set {
				// Only a different source drops the provider; assigning the same source again
				// keeps the current provider and handler.
				if (value != innerDataSource) {
					DetachDataChangedHandler();
					dataProvider = null;
				}
				innerDataSource = value;
				OnDataSourceChanged(innerDataSource);
			}
		}
		internal void DetachDataChangedHandler() {
			// Only providers flagged with Events are subscribed, and the same test guards removal
			// so the two stay paired.
			if ((dataProvider != null) && ((dataProvider.Flags & DataProviderFlags.Events) != 0)) {
				dataProvider.DataChanged -= this.dataChanged;
			}
		}
		internal void AttachDataChangedHandler() {
			if ((dataProvider != null) && ((dataProvider.Flags & DataProviderFlags.Events) != 0)) {
				dataProvider.DataChanged += this.dataChanged;
			}
		}
		[DefaultValue(null)]
		public string Separator {
			get { return valueSeparator; }
			set { valueSeparator = value; }
		}
		void OnDataSourceChanged(object dataSource) {
			OnDataSourceChanged(dataSource, null);
		}
		void OnDataSourceChanged(object dataSource, Chart chart) {
			// Detects only when a source exists and no provider has been detected yet; the chart,
			// when given, is passed to the detection.
			if ((dataSource == null) || (dataProvider != null)) {
				return;
			}
			DetachDataChangedHandler();
			dataProvider = DataSourceSettings.DetectDataProvider(dataSource, chart);
			AttachDataChangedHandler();
		}
		object IDataProvider.Current {
			get {
				if (dataProvider == null) {
					return null;
				}
				StringBuilder compositeLabel = new StringBuilder(256);
				compositeLabel.Length = 0;
				object rowHeading = null;
				object fromObject = null;
				object valueObject = null;
				object columnHeading = null;
				isEmpty = false;
				hasNullValues = false;
				object current = dataProvider.Current;
				PropertyDescriptorCollection properties = dataProvider.GetItemProperties();
				// Fields named in the map but not exposed by the inner provider are skipped.
				foreach (FieldMap fieldMap in fieldMapCollection) {
					PropertyDescriptor property = properties.Find(fieldMap.Name, true);
					if (property == null) {
						continue;
					}
					TypeCode typeCode = Type.GetTypeCode(property.PropertyType);
					object fieldValue = property.GetValue(current);
					switch (fieldMap.Usage) {
						case FieldUsage.Value:
							valueObject = fieldValue;
							break;
						case FieldUsage.FromValue:
							fromObject = fieldValue;
							break;
						case FieldUsage.ColumnHeading:
							// A null column heading becomes DBNull.Value so it can be a Hashtable
							// key; PostColumnItems later names that series with nullColumnHeading.
							columnHeading = (fieldValue != null) ? fieldValue : DBNull.Value;
							break;
						case FieldUsage.RowHeading:
							if (!multipleRowHeadings) {
								rowHeading = fieldValue;
							} else if (fieldValue != null) {
								if ((compositeLabel.Length != 0) && !string.IsNullOrEmpty(valueSeparator)) {
									compositeLabel.Append(valueSeparator);
								}
								compositeLabel.Append(Convert(fieldValue, typeCode));
							}
							break;
					}
				}
				// With several headings that are all null, rowHeading is still null here, so the
				// RowHeadingRequired exception is thrown.
				if (compositeLabel.Length == 0) {
					if (rowHeading == null) {
						throw new Exception(ResourceStrings.GetString("RowHeadingRequired"));
					}
					if (rowHeading == DBNull.Value) {
						throw new Exception(ResourceStrings.GetString("NoNullValues"));
					}
				}
				if (multipleRowHeadings) {
					AddPoint(compositeLabel.ToString());
				} else if (rowHeadingSettings != RowHeadingSettings.CompressedXValues) {
					AddPoint(rowHeading);
				} else {
					AddCompressedPoint(rowHeading, columnHeading);
				}
				AddSeries(columnHeading);
				// A null value only sets isEmpty and leaves fromValue holding the previous
				// record's number.
				if ((valueObject == null) || (valueObject == DBNull.Value)) {
					isEmpty = true;
				} else {
					fromValue = Convert(valueType, valueObject);
				}
				// Without a mapped FromValue field, fromObject is null and fromValueType is
				// TypeCode.Empty, so valueNumber becomes 0.0.
				if (hasFromValue && ((fromObject == null) || (fromObject == DBNull.Value))) {
					hasNullValues = true;
				} else {
					valueNumber = Convert(fromValueType, fromObject);
				}
				// Returns this provider itself; callers read indices and numbers from it rather
				// than from a record object.
				return this;
			}
		}
		FieldUsage IDataProviderEx.CurrentFieldUsage {
			get {
				return FieldUsage.NotUsed;
			}
			set { }
		}
		IDataProvider IDataProviderEx.DataProvider {
			get { return dataProvider; }
		}
		bool IDataProviderEx.ForceRandomData {
			get { return forceRandomData; }
			set { forceRandomData = value; }
		}
		object IDataProviderEx.GetDataSource(Chart chart) {
			OnDataSourceChanged(innerDataSource, chart);
			return innerDataSource;
		}
		void IDataProviderEx.SetDataSource(object dataSource) {
			DataSource = dataSource;
		}
		PropertyDescriptorCollection IDataProvider.GetItemProperties() {
			// Describes the virtual record in the same order as the map built by
			// TransformFieldMap: Series, Point, Value, XValue or Label, then FromValue when
			// mapped.
			PropertyDescriptor[] properties = new PropertyDescriptor[hasFromValue ? 5 : 4];
			properties[0] = new CrosstabFieldDescriptor("Series", typeof(int));
			properties[1] = new CrosstabFieldDescriptor("Point", typeof(int));
			properties[2] = new CrosstabFieldDescriptor("Value", typeof(double));
			// The fourth field is a string for composite labels, otherwise the first row heading's
			// own type.
			properties[3] = new CrosstabFieldDescriptor((UseXValues) ? "XValue" : "Label", (multipleRowHeadings) ? typeof(string) : rowHeadingType);
			if (hasFromValue) {
				properties[4] = new CrosstabFieldDescriptor("FromValue", typeof(double));
			}
			return new PropertyDescriptorCollection(properties);
		}
		int IDataProvider.Position {
			get { return -1; }
			// Only -1, meaning rewind, is acted on. It clears the point map and the per-record
			// state and the per-series counters, but series is kept.
			set {
				if (value != -1) {
					return;
				}
				if (dataProvider == null) {
					return;
				}
				dataProvider.Position = -1;
				fromValue = 0.0;
				valueNumber = 0.0;
				currentRowKey = null;
				labelValue = null;
				pointIndex = -1;
				seriesIndex = -1;
				points = new Hashtable();
				seriesPerName = new Hashtable();
				isEmpty = false;
				hasNullValues = false;
			}
		}
		int IDataProvider.Count {
			get {
				return -1;
			}
		}
		bool IDataProvider.MoveNext() {
			if (dataProvider == null) {
				return false;
			}
			// Any exception from the inner provider ends iteration as if no records remained.
			try {
				return dataProvider.MoveNext();
			} catch {
				return false;
			}
		}
		DataProviderFlags IDataProvider.Flags {
			get {
				return DataProviderFlags.RequiredDataSize | DataProviderFlags.SeriesPartition | DataProviderFlags.Events;
			}
		}
		private event DataChangedEventHandler DataChanged {
			// Synchronized accessors lock on the instance while combining delegates.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				dataChangedEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				dataChangedEvent -= value;
			}
		}
		protected void OnDataChanged(object sender, DataChangedEventArgs e) {
			if (dataChangedEvent != null) {
				// Re-raises the inner provider's event with this object as sender.
				dataChangedEvent(this, e);
			}
		}
		event DataChangedEventHandler IDataProvider.DataChanged {
			add {
				dataChangedEvent += value;
			}
			remove {
				dataChangedEvent -= value;
			}
		}
		/// <summary>
		/// Example: Auto with a DateTime row heading gives XValue; Auto with a string row heading,
		/// DatesAsLabels, or any composite heading gives Label.
		/// </summary>
		bool UseXValues {
			get {
				if (multipleRowHeadings) {
					return false;
				}
				if ((rowHeadingSettings == RowHeadingSettings.XValues) || (rowHeadingSettings == RowHeadingSettings.CompressedXValues)) {
					return true;
				}
				if (rowHeadingType != typeof(DateTime)) {
					return false;
				}
				return rowHeadingSettings != RowHeadingSettings.DatesAsLabels;
			}
		}
		FieldMapCollection IDataProviderEx.TransformFieldMap(FieldMapCollection suggested) {
			// The suggested map is stored before any check, so Current iterates it even when null
			// is returned.
			fieldMapCollection = suggested;
			if (FieldMapCollection.IsNullOrEmpty(fieldMapCollection)) {
				return null;
			}
			if (dataProvider == null) {
				return null;
			}
			if (innerDataSource == null) {
				return null;
			}
			// Throws when RowHeading, ColumnHeading or Value is missing, and must run before
			// UseXValues, which depends on the types found here.
			InitializeFieldTypes();
			FieldMapCollection transformed = new FieldMapCollection();
			transformed.Add(new FieldMap("Series", FieldUsage.ColumnHeading));
			transformed.Add(new FieldMap("Point", FieldUsage.RowHeading));
			transformed.Add(new FieldMap("Value", FieldUsage.Value));
			if (UseXValues) {
				transformed.Add(new FieldMap("XValue", FieldUsage.XValue));
			} else {
				transformed.Add(new FieldMap("Label", FieldUsage.Label));
			}
			if (hasFromValue) {
				transformed.Add(new FieldMap("FromValue", FieldUsage.FromValue));
			}
			return transformed;
		}
		PropertyDescriptorCollection IDataProviderEx.PostColumnItems() {
			// Indices were handed out from series.Count, so they run from 0 to Count-1 and every
			// array slot is filled.
			PropertyDescriptor[] columns = new PropertyDescriptor[series.Count];
			IEnumerator keys = series.Keys.GetEnumerator();
			try {
				while (keys.MoveNext()) {
					object key = keys.Current;
					int index = (int)series[key];
					columns[index] = new CrosstabFieldDescriptor((key != DBNull.Value) ? key.ToString() : nullColumnHeading, typeof(string));
				}
			} finally {
				IDisposable disposable = keys as IDisposable;
				if (disposable != null) {
					disposable.Dispose();
				}
			}
			// Series are cleared only here, so indices from earlier passes keep their meaning
			// until the columns are read.
			series = new Hashtable();
			return new PropertyDescriptorCollection(columns);
		}
		bool IDataProviderEx.DynamicSeriesIndex {
			get { return false; }
		}
		int IDataProviderEx.Series {
			get {
				return seriesIndex;
			}
			set {
				throw new NotSupportedException("Needs DataProviderFlags.RequiredDataSize in IDataProvider.Flags");
			}
		}
		int IDataProviderEx.Points {
			get {
				return pointIndex;
			}
			set {
				throw new NotSupportedException("Needs DataProviderFlags.RequiredDataSize in IDataProvider.Flags");
			}
		}
		/// <summary>
		/// First-seen numbering: row keys A, B, A get point indices 0, 1, 0.
		/// </summary>
		void AddPoint(object rowKey) {
			if (points.ContainsKey(rowKey)) {
				pointIndex = (int)points[rowKey];
			} else {
				pointIndex = points.Count;
				points.Add(rowKey, this.pointIndex);
			}
			labelValue = rowKey.ToString();
			currentRowKey = rowKey;
		}
		/// <summary>
		/// Points are numbered per series, ignoring the row key: three records in series X get 0,
		/// 1, 2 while the first record of series Y gets 0 again; the row key only supplies the
		/// label.
		/// </summary>
		void AddCompressedPoint(object rowKey, object seriesKey) {
			if (seriesPerName.ContainsKey(seriesKey)) {
				int count = (int)seriesPerName[seriesKey];
				pointIndex = ++count;
				seriesPerName[seriesKey] = count;
			} else {
				seriesPerName.Add(seriesKey, 0);
				pointIndex = 0;
			}
			labelValue = rowKey.ToString();
			currentRowKey = rowKey;
		}
		/// <summary>
		/// Same first-seen numbering as AddPoint, but the series map survives rewinds.
		/// </summary>
		void AddSeries(object value) {
			if (series.ContainsKey(value)) {
				seriesIndex = (int)series[value];
				return;
			}
			seriesIndex = series.Count;
			series.Add(value, seriesIndex);
		}
		/// <summary>
		/// Also sets hasFromValue, which is only ever set here, never cleared.
		/// </summary>
		void ValidateFieldMap() {
			bool hasRowHeading = false;
			bool hasColumnHeading = false;
			bool hasValueHeading = false;
			foreach (FieldMap field in fieldMapCollection) {
				if (field.Usage == FieldUsage.RowHeading) {
					hasRowHeading = true;
				} else if (field.Usage == FieldUsage.ColumnHeading) {
					hasColumnHeading = true;
				} else if (field.Usage == FieldUsage.Value) {
					hasValueHeading = true;
				} else if (field.Usage == FieldUsage.FromValue) {
					hasFromValue = true;
				}
			}
			if (!hasRowHeading) {
				throw new Exception(ResourceStrings.GetString("RowHeadingNotFound"));
			}
			if (!hasColumnHeading) {
				throw new Exception(ResourceStrings.GetString("ColumnHeadingNotFound"));
			}
			if (!hasValueHeading) {
				throw new Exception(ResourceStrings.GetString("ValueHeadingNotFound"));
			}
		}
		/// <summary>
		/// Only the first RowHeading gives rowHeadingType; each later one turns on
		/// multipleRowHeadings. Fields the inner provider lacks are skipped.
		/// </summary>
		void InitializeFieldTypes() {
			ValidateFieldMap();
			bool rowHeadingFound = false;
			PropertyDescriptorCollection properties = this.dataProvider.GetItemProperties();
			foreach (FieldMap field in fieldMapCollection) {
				PropertyDescriptor property = properties.Find(field.Name, true);
				if (property == null) {
					continue;
				}
				TypeCode typeCode = Type.GetTypeCode(property.PropertyType);
				switch (field.Usage) {
					case FieldUsage.Value:
						valueType = typeCode;
						break;
					case FieldUsage.FromValue:
						fromValueType = typeCode;
						break;
					case FieldUsage.RowHeading:
						if (!rowHeadingFound) {
							rowHeadingType = property.PropertyType;
							rowHeadingFound = true;
						} else {
							multipleRowHeadings = true;
						}
						break;
				}
			}
		}
		/// <summary>
		/// Unboxes by the field's type code, so the boxed value must have exactly that type.
		/// Example: DateTime 1900-01-01 gives OLE Automation date 2.0, and the string "1,234.5"
		/// parses to 1234.5 under en-US. Unlisted codes yield 0.0.
		/// </summary>
		double Convert(TypeCode typeCode, object value) {
			switch (typeCode) {
				case TypeCode.Boolean:
					return ((bool)value) ? 1 : 0;
				case TypeCode.Char:
					return (char)value;
				case TypeCode.SByte:
					return (sbyte)value;
				case TypeCode.Byte:
					return (byte)value;
				case TypeCode.Int16:
					return (short)value;
				case TypeCode.UInt16:
					return (ushort)value;
				case TypeCode.Int32:
					return (int)value;
				case TypeCode.UInt32:
					return (uint)value;
				case TypeCode.Int64:
					return (long)value;
				case TypeCode.UInt64:
					return (ulong)value;
				case TypeCode.Single:
					return (float)value;
				case TypeCode.Double:
					return (double)value;
				case TypeCode.Decimal:
					return decimal.ToDouble((decimal)value);
				case TypeCode.DateTime:
					return ((DateTime)value).ToOADate();
				case TypeCode.String:
					return double.Parse((string)value, culture);
			}
			return 0.0;
		}
		/// <summary>
		/// Formats a row-heading part with culture, and DateTime parts with dateFormat; types
		/// without a case fall back to their own ToString.
		/// </summary>
		string Convert(object value, TypeCode valueType) {
			switch (valueType) {
				case TypeCode.Boolean:
					return ((bool)value).ToString(culture);
				case TypeCode.Byte:
					return ((byte)value).ToString(culture);
				case TypeCode.Int16:
					return ((short)value).ToString(culture);
				case TypeCode.Int32:
					return ((int)value).ToString(culture);
				case TypeCode.Single:
					return ((float)value).ToString(culture);
				case TypeCode.Double:
					return ((double)value).ToString(culture);
				case TypeCode.DateTime:
					return ((DateTime)value).ToString(dateFormat, culture);
				case TypeCode.String:
					return (string)value;
			}
			return value.ToString();
		}
		/// <summary>
		/// Lets a designer serializer recreate the provider through its parameterless constructor;
		/// the descriptor is marked incomplete, so property values are written separately.
		/// </summary>
		public class CrossTabConverter : TypeConverter {
			public CrossTabConverter() {
			}
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
				if (destinationType == typeof(InstanceDescriptor)) {
					return true;
				}
				return base.CanConvertTo(context, destinationType);
			}
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
				if (destinationType == typeof(InstanceDescriptor)) {
					ConstructorInfo constructor = typeof(CrosstabDataProvider).GetConstructor(new Type[0]);
					return new InstanceDescriptor(constructor, new object[0], false);
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
			/// <summary>
			/// Exposes the instance's own properties so a property grid can expand it.
			/// </summary>
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
				return TypeDescriptor.GetProperties(value, attributes);
			}
			public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
				return true;
			}
		}
	}
}
