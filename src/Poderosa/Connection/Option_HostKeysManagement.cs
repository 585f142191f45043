using System.Windows.Forms;

using Poderosa.Toolkit;
using Poderosa.Commands;
using Poderosa.Forms;
using Poderosa.Config;
using Poderosa.Util;

using Poderosa.SSH;

namespace Poderosa.Connection
{
}
