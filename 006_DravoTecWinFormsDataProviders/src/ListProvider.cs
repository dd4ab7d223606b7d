using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Reflection;

using DravoTec.WinForms.Internal;
using DravoTec.WinForms;

namespace DravoTec.WinForms.DataProviders
{
	/// <summary>
	/// Provides a practical way to feed chart controls (and <see cref="DataEngine"/> in particular) with data originating from custom in-memory collections. 
	/// </summary>
	/// <remarks>
	/// Set the control's DataSourceID to the instance of your List Provider.
	/// </remarks>
	public sealed class ListProvider : IDataProvider
	{
        IList list;
        int position;
        int count;
        bool isIndexed;
    	CultureInfo culture;

		/// <summary>
		/// Related to the constructor for those who prefer COM interop and other random reasons.
		/// </summary>
		public ListProvider()
		{
        	culture = null; ;
		}

        /// <summary>
        /// List Provider constructor.
        /// </summary>
        /// <param name="list">Assumes being an <see cref="IList"/> of <see cref="IList"/> or an <see cref="IList"/> of Plain-Old-Vanilla objects
        /// implementing custom properties.</param>
		public ListProvider(IList list)
		{
        	culture = null; ;
			this.List = list;
		}

        object IDataProvider.Current
        {
            get
            {
                // In indexed (list of lists) mode the current item is the row index itself, which
                // ListItemDescriptor uses to read each inner list.
                return (!isIndexed) ? list[position] :  position;
            }
        }

        PropertyDescriptorCollection IDataProvider.GetItemProperties()
        {
            PropertyDescriptor[] tds;
            int fields, j;

            // Each inner list is one column, so a list of three lists yields three fields.
            if (IsListOfLists)
            {
                tds = new PropertyDescriptor[list.Count];
                fields = 0;
                j = 0;

                foreach (object item in list)
                {
                    IList l = item as IList;
                    if (l == null)
                        continue;
                    // The pre-increment names the columns Field1, Field2 and so on, starting at 1.
                    // Items that are not lists are skipped.
                    tds[fields] = new ListItemDescriptor(string.Format(culture, "Field{0}", ++fields), GetDataType(l), l);
                    // The row count is the longest inner list. For lengths 3 and 5, count is 5,
                    // and the shorter column reads null past its end.
                    j = Math.Max(j, l.Count);
                }
                isIndexed = true;
                count = j;
            }
            else
            {
                // Columns come from the type of the first non-null element. A list of primitives
                // or strings instead yields the single column Field0.
                Type type = GetDataType(list);
                if (Type.GetTypeCode(type) == TypeCode.Object)
                {
                    PropertyInfo[] pis = type.GetProperties();
                    int len = pis.Length;
                    tds = new PropertyDescriptor[len];
                    for (int i = 0; i < len; i++)
                        tds[i] = new ListPropertyDescriptor(this, pis[i]);
                }
                else // non-object type of collection
                {
                    tds = new PropertyDescriptor[1];
                    tds[0] = new TypedDescriptor("Field0", type);
                }
                this.count = list.Count;
            }

            return new PropertyDescriptorCollection(tds);
        }

        /// <summary>
        /// Returns the type of the first element that is neither null nor DBNull. If the list is
        /// empty or every item is null, it falls back to object.
        /// </summary>
        Type GetDataType(IList plainOldVanilla)
        {
            plainOldVanilla.GetType();
            IEnumerator ator = plainOldVanilla.GetEnumerator();
           
            object item;

            while(ator.MoveNext())
            {
                item = ator.Current;
            	if (item != null)
            		if (item is DBNull == false)
                		return item.GetType();
            }
            return typeof(object); // all are nulls
        }

        bool IsListOfLists
        {
            get
            {
                // The mode depends only on the first element. A non-empty list whose first item is
                // an IList counts as a list of lists.
                return (list != null && list.Count > 0 && list[0] is IList);
            }
        }

        int IDataProvider.Position
        {
            set
            {
                position = value;
            }
            get
            {
                return position;
            }
        }

        int IDataProvider.Count
        {
            get
            {
                return Count;
            }
        }

		int Count
		{
			get
			{
				// The cached count is reused only when positive, so an empty source is re-measured
				// on every call.
				if (this.count > 0)
					return this.count;

				if(IsListOfLists)
				{
					int count = 0;
					foreach(object item in list)
					{
						IList l = item as IList;
						if (l != null)
							count = Math.Max(count, l.Count);
					}
					this.count = count;
				}
				else
					this.count = list.Count;

				return this.count;
			}
		}

        bool IDataProvider.MoveNext()
        {
            position++;
            // Position starts at -1, so the first call moves to row 0. On an empty list position
            // becomes 0, which equals Count, and iteration ends at once.
            return (position != Count) ? true : false;
        }

        DataProviderFlags IDataProvider.Flags
        {
            get
            {
                // Lists of lists are reported as columnar, while plain lists are not.
                return IsListOfLists ? DataProviderFlags.Columnar : DataProviderFlags.None;
            }
        }

        event DataChangedEventHandler IDataProvider.DataChanged
        {
            add { }
            remove { }
        }

		internal CultureInfo Culture
		{
			get
			{
				return this.culture;
			}
		}

        /// <summary>
        /// Underlying IList responsible for storing data. Assumes being an <see cref="IList"/> of <see cref="IList"/> or an <see cref="IList"/> of Plain-Old-Vanilla objects.
        /// </summary>
        public IList List
        {
            get
            {
                return this.list;
            }
            set
            {
                list = value;
                // Assigning a list rewinds to before the first row. Indexed mode is set again only
                // when the item properties are read.
                position = -1;
                isIndexed = false;
            }
        }
	}

    internal sealed class ListItemDescriptor : TypedDescriptor
    {
        IList list;
        public ListItemDescriptor(string name, System.Type type, IList list)
            : base(name, type)
        {
            this.list = list;
        }

        public override object GetValue(object component)
        {
            // The component is the row index handed out by Current.
            int index = (int)component;
            if (index >= this.list.Count)
                return null;
            return this.list[index];
        }
    }

    internal sealed class ListPropertyDescriptor : TypedDescriptor
    {
        System.Reflection.PropertyInfo pi;
        ListProvider listProvider;

        public ListPropertyDescriptor(ListProvider provider, System.Reflection.PropertyInfo pi)
            : base(pi.Name, pi.PropertyType)
        {
            this.pi = pi;
            listProvider = provider;
        }

        /// <summary>
        /// Reflection reads the property from the current element, using the provider's culture.
        /// </summary>
        public override object GetValue(object obj)
        {
            return pi.GetValue(obj, BindingFlags.Default, null, null, listProvider.Culture);
        }
    }
}
