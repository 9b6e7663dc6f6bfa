/*
 * Entity for an uploaded video: Path is the site-relative file path, Name the uploaded file name,
 * and UId the owning user.
 */
namespace FinalTermProject.Models
{
    using System.ComponentModel.DataAnnotations;

    public partial class Video
    {
        public int VId { get; set; }

        [Required]
        public string Path { get; set; }

        public int UId { get; set; }
        public string Name { get; set; }

        public virtual User User { get; set; }
    }
}
