namespace MovieMan.View
{
   /// <summary>
   /// A file of a multi-part candidate and the group the user puts it in; the files of one group
   /// become one media item.
   /// </summary>
   public class GroupedString
   {
      public GroupedString()
      {
      }

      public GroupedString(string group, string value)
      {
         Group = group;
         Value = value;
      }

      public string Group { get; set; }

      public string Value { get; set; }
   }
}
