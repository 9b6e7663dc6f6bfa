/*
 * Entity Framework database-first context and the IUser implementation built on it. User_Task
 * keeps one context for its whole lifetime and runs every query and save through it. Passwords are
 * stored as base64 of a 16-byte salt followed by a 32-byte PBKDF2 key; Save and change_password
 * write them and Check_Validity verifies them, all through the same Hash helper.
 */
namespace FinalTermProject.Models
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Validation;
    using System.Linq;
    using System.Security.Cryptography;

    public partial class UserVideoEntities : DbContext
    {
        public UserVideoEntities()
            : base("name=UserVideoEntities")
        {
        }
        public override int SaveChanges()
        {
            try
            {
                return base.SaveChanges();
            }
            catch (DbEntityValidationException exception)
            {
                var Exception_message = exception.Message + " The validation errors are: " + exception.StackTrace;
                // Rethrows with the stack trace appended to the message and keeps
                // EntityValidationErrors for the caller.
                throw new DbEntityValidationException(Exception_message, exception.EntityValidationErrors);
            }
        }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The model comes from a database-first mapping, so this throws if Code First is ever
            // asked to build it.
            throw new UnintentionalCodeFirstException();
        }

        public DbSet<User> Users { get; set; }
        public DbSet<Video> Videos { get; set; }
    }

    public class User_Task : IUser
    {
        private UserVideoEntities cx = new UserVideoEntities();
        public void Save(User u)
        {
            // A new Guid gives a random 16-byte salt; the result is 48 bytes, or 64 base64
            // characters.
            u.Password = Hash(u.Password, Guid.NewGuid().ToByteArray());
            cx.Users.Add(u);
            cx.SaveChanges();
        }

        public bool Check(string name)
        {
            var information = from m in cx.Users
                              select m.Name;
            bool same = false;
            foreach (var p in information)
            {
                // The comparison is case-sensitive and runs over every stored name, so callers
                // upper-case first.
                if (name.Equals(p))
                    same = true;
            }
            return same;
        }

        public void change_password(string name, string password)
        {
            int Id = getId(name);
            var found = cx.Users.Find(Id);
            // A fresh salt is used for each change, so equal passwords still produce different
            // stored strings.
            found.Password = Hash(password, Guid.NewGuid().ToByteArray());
            cx.SaveChanges();
        }
        public bool Check_Validity(string name, string password)
        {
            var information = from u in cx.Users

                              select new
                              {
                                  u.Name,
                                  u.Password
                              };
            foreach (var x in information)
            {
                // The stored string's first 16 decoded bytes are its salt. Rehashing the candidate
                // with that salt reproduces the stored value only when the password matches.
                if (x.Name.Equals(name) && x.Password.Equals(Hash(password, Convert.FromBase64String(x.Password))))
                    return true;
            }
            return false;
        }

        // salted PBKDF2: the first 16 bytes of salt, then the key, in base64
        private static string Hash(string password, byte[] salt)
        {
            // Take(16) lets Check_Validity pass the whole decoded 48-byte value and still use only
            // its salt.
            salt = salt.Take(16).ToArray();
            var key = new Rfc2898DeriveBytes(password, salt, 10000).GetBytes(32);
            return Convert.ToBase64String(salt.Concat(key).ToArray());
        }

        public int getId(string name)
        {
            // First throws InvalidOperationException when no user has this name.
            var row = cx.Users.First(m => m.Name.Equals(name));
            return row.UId;
        }

        public void Save_Video(string path, string name, int id)
        {
            Video video = new Video();
            video.Path = path;
            video.UId = id;
            video.Name = name;
            cx.Videos.Add(video);
            cx.SaveChanges();
        }

        public List<Video> getList()
        {
            return cx.Videos.ToList();
        }

        public List<Video> getListByName(string name)
        {
            var information = cx.Videos.Where(m => m.Name.StartsWith(name));

            List<Video> result = new List<Video>();
            foreach(var x in information)
            {
                result.Add(x);
            }
            return result;
        }
    }

}
