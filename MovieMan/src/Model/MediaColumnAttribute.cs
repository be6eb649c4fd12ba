	/*
	 * Attribute carrying a single ColumnType, set through the constructor and also writable
	 * afterwards.
	 */
	namespace MovieMan.Model
{
	using System;

	public class MediaColumnAttribute : Attribute
	{
		private ColumnType columnType;

		public MediaColumnAttribute(ColumnType type)
		{
			this.ColumnType = type;
		}

		public ColumnType ColumnType
		{
			get => this.columnType;
			set => this.columnType = value;
		}
	}
}
