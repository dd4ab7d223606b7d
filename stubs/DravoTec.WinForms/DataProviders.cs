// Stand-in for the DravoTec chart core: the data-provider contract the chart reads its data through
// (IDataProvider, IDataProviderEx, field maps), and the detection of a provider for a data source.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum DataProviderFlags { None = 0, Columnar = 1, RequiredDataSize = 2, SeriesPartition = 4, Events = 8 }

	public enum FieldUsage { NotUsed, Value, FromValue, ColumnHeading, RowHeading, Label, XValue, Series, Point }

	public delegate void DataChangedEventHandler(object sender, DataChangedEventArgs e);

	public class DataChangedEventArgs : EventArgs
	{
	}

	/// <summary>A source of records: each field of the current record is read through a PropertyDescriptor.</summary>
	public interface IDataProvider
	{
		object Current { get; }
		PropertyDescriptorCollection GetItemProperties();
		int Position { get; set; }
		int Count { get; }
		bool MoveNext();
		DataProviderFlags Flags { get; }
		event DataChangedEventHandler DataChanged;
	}

	/// <summary>A provider that rewrites the chart's field map and hands out series and point indexes itself.</summary>
	public interface IDataProviderEx : IDataProvider
	{
		FieldUsage CurrentFieldUsage { get; set; }
		IDataProvider DataProvider { get; }
		bool ForceRandomData { get; set; }
		object GetDataSource(Chart chart);
		void SetDataSource(object dataSource);
		FieldMapCollection TransformFieldMap(FieldMapCollection suggested);
		PropertyDescriptorCollection PostColumnItems();
		bool DynamicSeriesIndex { get; }
		int Series { get; set; }
		int Points { get; set; }
	}

	/// <summary>A field of a provider's record; GetValue hands the record to ParseValue, which returns it as it is.</summary>
	public class TypedDescriptor : PropertyDescriptor
	{
		Type type;

		public TypedDescriptor(string name, Type type) : base(name, null)
		{
			this.type = type;
		}

		public virtual object ParseValue(object value)
		{
			return value;
		}

		public override object GetValue(object component) { return ParseValue(component); }
		public override Type PropertyType { get { return type; } }
		public override Type ComponentType { get { return typeof(object); } }
		public override bool IsReadOnly { get { return true; } }
		public override bool CanResetValue(object component) { return false; }
		public override void ResetValue(object component) { }
		public override void SetValue(object component, object value) { throw new NotSupportedException(); }
		public override bool ShouldSerializeValue(object component) { return false; }
	}

	/// <summary>Lets the designer write a provider as a call to its parameterless constructor.</summary>
	public class InstanceDescriptorConverter : TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
				return new System.ComponentModel.Design.Serialization.InstanceDescriptor(value.GetType().GetConstructor(Type.EmptyTypes), null, false);
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>Reads an IList (of objects, through their properties) or an IListSource such as a DataTable.</summary>
	internal sealed class BindingListProvider : IDataProvider
	{
		IList list;
		int position = -1;

		public BindingListProvider(IList list) { this.list = list; }

		public object Current { get { return list[position]; } }

		public PropertyDescriptorCollection GetItemProperties()
		{
			ITypedList typed = list as ITypedList;
			if (typed != null)
				return typed.GetItemProperties(null);
			return list.Count > 0 ? TypeDescriptor.GetProperties(list[0]) : PropertyDescriptorCollection.Empty;
		}

		public int Position { get { return position; } set { position = value; } }
		public int Count { get { return list.Count; } }
		public bool MoveNext() { return ++position < list.Count; }
		public DataProviderFlags Flags { get { return DataProviderFlags.Columnar; } }
		public event DataChangedEventHandler DataChanged { add { } remove { } }
	}
}

namespace DravoTec.WinForms
{
	using DravoTec.WinForms.Internal;

	public class FieldMap
	{
		public FieldMap() { }
		public FieldMap(string name, FieldUsage usage) { Name = name; Usage = usage; }
		public string Name { get; set; }
		public FieldUsage Usage { get; set; }
	}

	public class FieldMapCollection : CollectionBase
	{
		public int Add(FieldMap fieldMap) { return List.Add(fieldMap); }
		public FieldMap this[int index] { get { return (FieldMap)List[index]; } }
		public static bool IsNullOrEmpty(FieldMapCollection fields) { return fields == null || fields.Count == 0; }
	}

	/// <summary>How the chart reads its DataSource: the field map, and the provider found for the source.</summary>
	public class DataSourceSettings
	{
		FieldMapCollection fields = new FieldMapCollection();

		public FieldMapCollection Fields { get { return fields; } }

		/// <summary>A provider is used as it is; a list, or a list source such as a DataTable, is read row by row.</summary>
		public static IDataProvider DetectDataProvider(object dataSource, Chart chart)
		{
			IDataProvider provider = dataSource as IDataProvider;
			if (provider != null)
				return provider;
			IListSource source = dataSource as IListSource;
			if (source != null)
				dataSource = source.GetList();
			IList list = dataSource as IList;
			if (list != null)
				return new BindingListProvider(list);
			throw new ArgumentException("No data provider for " + dataSource.GetType().FullName, "dataSource");
		}
	}
}
