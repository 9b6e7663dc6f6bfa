/*
 * Data-access contract the controllers receive through Ninject, which binds it to User_Task; it
 * covers users, password checks and video records.
 */
namespace FinalTermProject.Models
{
    using System.Collections.Generic;

    public partial interface IUser
    {
        void Save(User u);
        bool Check(string name);
        bool Check_Validity(string name, string password);
        void Save_Video(string path , string name,int id);
        List<Video> getList();

        List<Video> getListByName(string name);
        void change_password(string name, string password);
        int getId(string name);
    }
}
