/*
 * Plain holder of public fields for an attachment tied to problemId; nullable ids may be absent,
 * and an unset createDate stays DateTime.MinValue.
 */
using Common.Model;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Windows.Threading;
using WELRINO.Base.Models;

namespace WELRINO.Base.ViewModels
{
    public class OrderProblemAtt
    {
        public int? id;
        public int? problemId;
        public int? type;
        public string fileId;
        public string fileType;
        public string fileName;
        public string createUser;
        public DateTime createDate;
    }
}
