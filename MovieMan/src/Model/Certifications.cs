namespace MovieMan.Model
{
   /// <summary>
   /// Age ratings offered when several files are edited at once.
   /// </summary>
   public enum Certifications
   {
      None,
      G,
      PG,
      PG13,
      R,
      NC17
   }
}
