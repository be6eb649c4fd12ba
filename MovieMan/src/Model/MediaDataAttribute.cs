/*
 * Property attribute, repeatable on one property, holding an inner type and an indexed flag. The
 * parameterless form means not indexed with no type, passing only a type marks it indexed, and the
 * third form sets both.
 */
namespace MovieMan.Model
{
	using System;

	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class MediaDataAttribute : Attribute
	{
		private bool isIndexed;

		private Type innerType;

		public MediaDataAttribute()
		{
			this.IsIndexed = false;
			this.InnerType = null;
		}

		public MediaDataAttribute(Type innerType)
		{
			this.IsIndexed = true;
			this.InnerType = innerType;
		}

		public MediaDataAttribute(Type innerType, bool isIndexed)
		{
			this.IsIndexed = isIndexed;
			this.InnerType = innerType;
		}

		public bool IsIndexed
		{
			get => this.isIndexed;
			set => this.isIndexed = value;
		}

		public Type InnerType
		{
			get => this.innerType;
			set => this.innerType = value;
		}
	}
}
