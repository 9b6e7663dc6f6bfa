/*
 * Entity for a registered user, with validation attributes that MVC model binding and Entity
 * Framework check before saving.
 */
namespace FinalTermProject.Models
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    public partial class User
    {
        public User()
        {
            // Starts with an empty video set, so Videos is never null on a new user.
            this.Videos = new HashSet<Video>();
        }
    
        public int UId { get; set; }

        [Required(ErrorMessage ="Please Enter Your Name")]
        public string Name { get; set; }

        [Required(ErrorMessage="Please Enter Password")]
        public string Password { get; set; }

        [Required]
        public string Sex { get; set; }

        [Required]
        public string Date_of_Birth { get; set; }

        [DataType(DataType.EmailAddress)]
        public string Email { get; set; }

        /// <summary>
        /// Virtual so that Entity Framework can lazy-load the user's videos.
        /// </summary>
        public virtual ICollection<Video> Videos { get; set; }
    }
}
