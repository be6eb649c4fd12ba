using System;

namespace MovieMan.Model
{
   /// <summary>
   /// One comparison a filter criterion can make. Every value is a single bit, so the groups in
   /// ComparsionMethods can be tested with a mask.
   /// </summary>
   [Flags]
   public enum ComparsionMethod
   {
      Any = 1 << 0,
      All = 1 << 1,
      True = 1 << 2,
      False = 1 << 3,
      DateTimeIs = 1 << 4,
      InTheLast = 1 << 5,
      OlderThan = 1 << 6,
      YoungerThan = 1 << 7,
      NumberIs = 1 << 8,
      BiggerThan = 1 << 9,
      LessThan = 1 << 10,
      StringIs = 1 << 11,
      Contains = 1 << 12,
      StartsWith = 1 << 13,
      EndsWith = 1 << 14,
      TimeSpanIs = 1 << 15,
      LongerThan = 1 << 16,
      ShorterThan = 1 << 17,
      Equals = 1 << 18
   }

   /// <summary>
   /// The groups of comparisons that suit one kind of value.
   /// </summary>
   public static class ComparsionMethods
   {
      public const ComparsionMethod IndexedComparsion = ComparsionMethod.Any | ComparsionMethod.All;

      public const ComparsionMethod BooleanComparsion = ComparsionMethod.True | ComparsionMethod.False;

      public const ComparsionMethod DateTimeComparsion = ComparsionMethod.DateTimeIs | ComparsionMethod.InTheLast
                                                         | ComparsionMethod.OlderThan | ComparsionMethod.YoungerThan;

      public const ComparsionMethod NumberComparsion = ComparsionMethod.NumberIs | ComparsionMethod.BiggerThan | ComparsionMethod.LessThan;

      public const ComparsionMethod StringComparsion = ComparsionMethod.StringIs | ComparsionMethod.Contains
                                                       | ComparsionMethod.StartsWith | ComparsionMethod.EndsWith;

      public const ComparsionMethod TimeSpanComparsion = ComparsionMethod.TimeSpanIs | ComparsionMethod.LongerThan | ComparsionMethod.ShorterThan;

      public const ComparsionMethod OtherComparsion = ComparsionMethod.Equals;
   }
}
