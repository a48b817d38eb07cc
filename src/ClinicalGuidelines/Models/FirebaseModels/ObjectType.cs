/*
 * Kind tag set on objects built from Firestore; the section and content listeners stamp Section
 * and Content.
 */
namespace ClinicalGuidelines.Models.FirebaseModels
{
    public enum ObjectType
    {
        Section,
        Content,
        MediaReference,
        Calculator
    }
}
