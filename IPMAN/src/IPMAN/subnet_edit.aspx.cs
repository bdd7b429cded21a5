/*
 * Lets a logged-in user view and change one address block from the subnet table, chosen by the id
 * query value. The user can edit its description, scan its range, split it into child blocks,
 * delete its children or delete the block itself. On first load, FillSubnetInfo copies the row
 * into labels and into startIp/endIp, and BindDataSubnetGrid shows either the existing children or
 * the split form; the mask and count lists are then built from the range size. On a postback the
 * bounds are parsed back from the label text. Splitting takes two requests: GenForm builds
 * numbered textboxes, and SubmitSplit_ServerClick reads them back from the posted form by ID and
 * inserts one child row per box.
 */
namespace IPMAN
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Obsaza;
	using System.Data.OleDb;

	using System.Threading;//for multiple language support
	using System.Globalization;//for multiple language support
	using System.Resources;//for multiple language support
	
	/// <summary>
	/// subnet_edit 的摘要说明。
	/// </summary>
	public class subnet_edit : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button btnUpdate;
		protected System.Web.UI.WebControls.TextBox txtDescription;
		protected System.Web.UI.WebControls.Label labType;
		protected System.Web.UI.WebControls.Label labEndIp;
		protected System.Web.UI.WebControls.Button btnScan;
		protected System.Web.UI.WebControls.CheckBox chkGetDns;
		protected System.Web.UI.WebControls.Label labStartIp;
		protected System.Web.UI.WebControls.Label labIpNumber;
		protected DataGrid subnetGrid;
		protected System.Web.UI.WebControls.Label labSubnetState;
		protected System.Web.UI.WebControls.Panel pnlSplitOver;
		protected System.Web.UI.WebControls.Panel pnlNetList;
		protected System.Web.UI.WebControls.Label labSubnetNumber;
		protected System.Web.UI.WebControls.Button btnGenForm;
		protected System.Web.UI.WebControls.DropDownList ddlChildNetNumber;
		protected System.Web.UI.WebControls.DropDownList ddlMask;
		protected System.Web.UI.WebControls.Label labPrompt;
		protected System.Web.UI.WebControls.DropDownList lisMethod;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.HtmlControls.HtmlTable tabForm;
		protected System.Web.UI.HtmlControls.HtmlInputButton SubmitSplit;
		/// <summary>
		/// A new connection is created in each Page_Load and is opened and closed inside each
		/// handler, so every method that uses it relies on Page_Load having run first.
		/// </summary>
		private System.Data.OleDb.OleDbConnection conn = null;
		/// <summary>
		/// Raw id query value, left null when the parameter is absent; it is used as the row key,
		/// as the parent id for children and in the back link.
		/// </summary>
		private string subnetId = null;
		/// <summary>
		/// Integer bounds of the current block: set from the database row on first load and parsed
		/// from labStartIp/labEndIp on postback. Both stay 0 when neither runs or no row was found.
		/// </summary>
		private Int64 startIp, endIp;
		protected System.Web.UI.WebControls.HyperLink lnkBack;
		protected System.Web.UI.WebControls.Button btnDelSubnet;
		protected System.Web.UI.WebControls.Button btnDelRootNet;
		protected System.Web.UI.WebControls.Label labSScanSubnet;
		protected System.Web.UI.WebControls.Label labSUpateDescription;
		protected System.Web.UI.WebControls.Label labSIpRange;
		protected System.Web.UI.WebControls.Label labSType;
		protected System.Web.UI.WebControls.Label labMask;
		protected System.Web.UI.WebControls.Label labSMask;
		protected System.Web.UI.WebControls.Label labSIpNumber;
		protected System.Web.UI.WebControls.Label labSDescription;
		protected System.Web.UI.WebControls.Label labSSubnetting;
		protected System.Web.UI.WebControls.Label labSSubnettingMethod;
		protected System.Web.UI.WebControls.Label labSGenForm;
		protected System.Web.UI.WebControls.Label labSSubnetsNumber;
		protected System.Web.UI.WebControls.Label labOverInfo;
		protected System.Web.UI.WebControls.Label labSDeleteNetwork;
		protected System.Web.UI.WebControls.Label labScan;
		/// <summary>
		/// Shared resource manager from application state; when it is null, the built-in English
		/// texts below are kept.
		/// </summary>
		protected ResourceManager rm=null;
		/// <summary>
		/// Status messages shown by BindDataSubnetGrid: English defaults are set in Page_Init and
		/// replaced from resources when rm exists.
		/// </summary>
		private string subnetstate3;
		private string subnetstate2;
		private string subnetstate1;

		protected Label output;


		private void Page_Init(object sender, EventArgs e)
		{
			// The culture is set before any rm.GetString call, so lookups return the language
			// named in the cookie.
			if(Request.Cookies.Get("language")!=null)
			{
			
				Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(Request.Cookies.Get("language").Value);
				Thread.CurrentThread .CurrentUICulture =Thread.CurrentThread.CurrentCulture;
			}
			
			subnetstate1="The network has been subneted as this:";
			subnetstate2="You can only split network having more than 4 IPs.";
			subnetstate3="The net is still not subneted,if needed,please subnet it.";

			
			rm=(ResourceManager)Application["RM"];
			if(rm!=null)
			{
				lnkBack.Text="<img src='images/back.gif' border=0>" + rm.GetString("lnkBack");
				labSScanSubnet.Text=rm.GetString("labSScanSubnet");
				chkGetDns.Text=rm.GetString("chkGetDns");
				btnScan.Text=rm.GetString("btnScan");
				labScan.Text=rm.GetString("labScan");
				labSUpateDescription.Text=rm.GetString("labSUpateDescription");
				btnUpdate.Text=rm.GetString("update");
				labSSubnetting.Text=rm.GetString("labSSubnetting");
				btnDelSubnet.Text=rm.GetString("btnDelSubnet");
				labSSubnettingMethod.Text=rm.GetString("labSSubnettingMethod");
				labSGenForm.Text=rm.GetString("labSGenForm");
				labOverInfo.Text=rm.GetString("labOverInfo");
				SubmitSplit.Value=rm.GetString("SubmitSplit");
				labSDeleteNetwork.Text=rm.GetString("labSDeleteNetwork");
				btnDelRootNet.Text=rm.GetString("btnDelRootNet");
				labSIpRange.Text=rm.GetString("iprange");
				labSType.Text=rm.GetString("type");
				labSMask.Text=rm.GetString("mask");
				labSIpNumber.Text=rm.GetString("ipnumber");
				labSDescription.Text=rm.GetString("description")+":";
				labSSubnetsNumber.Text=rm.GetString("labSSubnetsNumber");
				subnetstate1=rm.GetString("subnetstate1");
				subnetstate2=rm.GetString("subnetstate2");
				subnetstate3=rm.GetString("subnetstate3");

				// Indexes 0–2 and 0–1 require the grid columns and list items declared in the page
				// markup; fewer would throw here.
				subnetGrid.Columns[0].HeaderText=rm.GetString("startaddress");
				subnetGrid.Columns[1].HeaderText=rm.GetString("endaddress");
				subnetGrid.Columns[2].HeaderText=rm.GetString("description");

				lisMethod.Items[0].Text=rm.GetString("method1");
				lisMethod.Items[1].Text=rm.GetString("method2");
				labPrompt.Text=rm.GetString("mask");
			}
		}
	
		private void Page_Load(object sender, System.EventArgs e)
		{                  
			if(Request ["id"]!=null)
			{
				subnetId =Request  ["id"];
			}

			// The file path comes from the DBFile app setting mapped to a server path; the
			// connection is not opened here.
			conn=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;"+"Data Source="+Server.MapPath(System.Configuration.ConfigurationSettings.AppSettings ["DBFile"]));
                  // Any session without logined equal to "TRUE" is sent away; Redirect with no
                  // second argument ends the request, so nothing below runs.
                  if(Session["logined"]==null || Session["logined"].ToString()!="TRUE")
                  {
                          Response.Redirect("authen_err.aspx");
                   }
			if(this.Page.IsPostBack ==false)
			{
				lnkBack.NavigateUrl = "subnet.aspx?id="+subnetId;

				// FillSubnetInfo must come first because it sets startIp/endIp, which
				// BindDataSubnetGrid and the mask range below both read.
				FillSubnetInfo();	
				BindDataSubnetGrid();

				{
					//for ddlMask
					int smallMask;

					if(endIp-startIp<=0)
					{
						smallMask=2;
					}
					else
					{
						smallMask=32-(int)Math.Ceiling(Math.Log(endIp-startIp,2.0))+1;
					}				
					
					// Item text shows the prefix length and its dotted mask, and the value is the
					// prefix length. When smallMask exceeds 30 (a span of 3 or less gives 31), no
					// items are added.
					for(int i=smallMask;i<=30;i++)
					{
						string strTemp = i.ToString() + "::" + IpAddr.intIp2dotIp(IpAddr.mask2IntIp(i));
						ListItem litTemp = new ListItem(strTemp,i.ToString());
						ddlMask.Items.Add(litTemp);                                                                                                                 
					}
				//for ddlChildNetNumber
				for(int i=2;i<=32;i++)
					{
						string strTemp = "" + i;
						ListItem litTemp = new ListItem(strTemp,i.ToString());
						ddlChildNetNumber.Items.Add(litTemp);                                                                                                                 
				
					}
				}

				// The count list stays hidden until method 2 is chosen, and the submit button
				// stays hidden until GenForm has built the rows.
				ddlChildNetNumber.Visible=false;
				SubmitSplit.Visible=false;}//set the submit button to invisable.
			else
			{
				// Fields do not survive between requests, so the bounds are rebuilt from the
				// labels' view-state text on every postback.
				startIp = IpAddr.dotIp2intIp(labStartIp.Text);
				endIp = IpAddr.dotIp2intIp(labEndIp.Text);
			}


		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
			
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnScan.Click += new System.EventHandler(this.btnScan_Click);
			this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
			this.btnDelSubnet.Click += new System.EventHandler(this.btnDelSubnet_Click);
			this.lisMethod.SelectedIndexChanged += new System.EventHandler(this.lisMethod_SelectedIndexChanged);
			this.btnGenForm.Click += new System.EventHandler(this.btnGenForm_Click);
			this.btnDelRootNet.Click += new System.EventHandler(this.btnDelRootNet_Click);
			this.SubmitSplit.ServerClick += new System.EventHandler(this.SubmitSplit_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);
			this.Init += new System.EventHandler(this.Page_Init);

		}
		#endregion

		/// <summary>
		/// Writes the edited description to the row for subnetId; any error text is shown in
		/// output, and Close in finally runs even if Open failed.
		/// </summary>
		private void btnUpdate_Click(object sender, System.EventArgs e)
		{

			try
			{
			// OLE DB binds parameters by position, so the Add calls must follow the order in which
			// the placeholders appear.
			string strSql = "update subnet set description = @description where id = @id";
			OleDbCommand cmdUpdate = new OleDbCommand(strSql,conn);
				cmdUpdate.Parameters.Add("@description", txtDescription.Text);
				cmdUpdate.Parameters.Add("@id", subnetId);
				conn.Open();
				cmdUpdate.ExecuteNonQuery();
			}
			catch(Exception exc)
			{
				output.Text = exc.Message + exc.StackTrace;
			}
			finally
			{
			conn.Close();
			}

		}
			 
		private void btnGenerateIp_Click(object sender, System.EventArgs e)
		{
			OleDbCommand cmdGenerateIp = new OleDbCommand("proc_GenerateIp",conn);

			cmdGenerateIp.CommandType = CommandType.StoredProcedure;
			cmdGenerateIp.Parameters.Add("@StartIp", IpAddr.dotIp2intIp(labStartIp.Text));
			cmdGenerateIp.Parameters.Add("@EndIp", IpAddr.dotIp2intIp(labEndIp.Text));

			
			try
			{
				conn.Open();
				cmdGenerateIp.ExecuteNonQuery();
			}
			catch(Exception exc)
			{
				output.Text = exc.Message + exc.StackTrace;
			}
			finally
			{
				conn.Close();
			}
		}

		/// <summary>
		/// Hands the label range, the open connection and the DNS checkbox to IpScan. Open runs
		/// before try, so Close only follows a successful Open, and exceptions are not caught here.
		/// </summary>
		private void btnScan_Click(object sender, System.EventArgs e)
		{
			IpScan scan = new IpScan();
			conn.Open();
			try
			{
			scan.ScanIpRange(IpAddr.dotIp2intIp(labStartIp.Text),
				IpAddr.dotIp2intIp(labEndIp.Text), conn, chkGetDns.Checked);
			}
			finally
			{
			conn.Close ();
			}
		}

		/// <summary>
		/// Reads the row for subnetId and fills the labels and startIp/endIp. ipnumber is computed
		/// in SQL as endip − startip + 1, for example 10 to 19 gives 10. With no matching row,
		/// everything keeps its defaults.
		/// </summary>
		private void FillSubnetInfo()
		{
			try
			{
				OleDbCommand olecomSubnetInfo = new OleDbCommand("Select *,endip-startip+1 as ipnumber from subnet where id = ?",conn);
				olecomSubnetInfo.Parameters.Add("@id", subnetId);

				conn.Open();
				OleDbDataReader subnetReader = olecomSubnetInfo.ExecuteReader();
				if(subnetReader.Read())
				{
					labStartIp.Text = IpAddr.intIp2dotIp(Int64.Parse(subnetReader["StartIp"].ToString()));
					labEndIp.Text = IpAddr.intIp2dotIp(Int64.Parse(subnetReader["EndIp"].ToString()));
					startIp = Int64.Parse(subnetReader["StartIp"].ToString());
					endIp = Int64.Parse(subnetReader["EndIp"].ToString());

					// Subnet rows store a prefix length that is shown as a dotted mask; plain
					// ranges have no mask and show "_".
					if (bool.Parse(subnetReader["IsSubnet"].ToString()))
					{
						labType.Text = "Subnet";
						labMask.Text = IpAddr.intIp2dotIp(IpAddr.mask2IntIp(Int32.Parse(subnetReader["mask"].ToString())));
					}
					else
					{
						labType.Text = "IP Range";
						labMask.Text = "_";
					}


					txtDescription.Text = subnetReader["description"].ToString();
					labIpNumber.Text = subnetReader["ipnumber"].ToString();
					// pid "0" marks a top-level network, and only those get the button that
					// deletes the network itself.
					if(subnetReader["pid"].ToString()=="0")
					{
					  btnDelRootNet.Visible=true;
					}
					else
					{
					  btnDelRootNet.Visible=false;	
					}

				}
			}
			catch(Exception exc)
			{
				output.Text = exc.Message + exc.StackTrace;
			}
			finally
			{
			conn.Close();
			}

		}

		/// <summary>
		/// Loads the direct children of subnetId. When there are any, the grid and the
		/// delete-children button are shown and the split form is hidden. With no children, the
		/// split form is offered only when the span is more than 4. It runs again after children
		/// are deleted, to refresh the page.
		/// </summary>
		protected void BindDataSubnetGrid()
		{
			//create Data Set
			OleDbDataAdapter myCommand = new OleDbDataAdapter("Select * from subnet where pid=?",conn);
			myCommand.SelectCommand.Parameters.Add("@pid", subnetId);
			DataSet myDataSet = new DataSet();
			myCommand.Fill(myDataSet, "subnet");
			//Assign DataSource to DataGrid and DataBind
			subnetGrid.DataSource =myDataSet.Tables["subnet"].DefaultView;
			subnetGrid.DataBind();
			if (subnetGrid.Items.Count>0)
			{
				labSubnetState.Text = subnetstate1;
				subnetGrid.Visible = true;
				tabForm.Visible = false;
				btnDelSubnet.Visible=true;
			}
			else
			{
				{
					if (endIp-startIp<=4L)				
					{
					labSubnetState.Text=subnetstate2;
					subnetGrid.Visible = false;
					tabForm.Visible = false;
					}
					else
					{
					labSubnetState.Text = subnetstate3;
					subnetGrid.Visible = false;
					tabForm.Visible = true;
					btnDelSubnet.Visible = false;
					}

				}
			}
				
		}

		/// <summary>
		/// Builds the split rows as dynamic controls with IDs txtStartIp{i}, txtEndIp{i} and
		/// txtDescription{i}, counting from 1, and stores the row count in labSubnetNumber. These
		/// controls are not rebuilt on the next postback, so SubmitSplit_ServerClick reads their
		/// values from Request.Params using the same IDs and count.
		/// </summary>
		public void GenForm()
		{

			if(lisMethod.SelectedIndex ==0)
			{
				int mask = int.Parse(ddlMask.SelectedItem.Value);
				// Block size for the chosen prefix, for example mask 25 gives 2^7 = 128 addresses.
				int subnetIp = (int)Math.Pow(2,32-mask);

				
				Int64 ltempIp=startIp;
				// A startIp of 0 means no row was loaded: no rows are built and labSubnetNumber
				// keeps its old value.
				if(ltempIp!=0)
				{
					pnlNetList.EnableViewState=false;
					int i=1;
					do
					{
						if(rm==null)
						{
						pnlNetList.Controls.Add(new LiteralControl("Subnet&nbsp;"+i.ToString()+"&nbsp;Address Range:"));
						}
						else
						{
							pnlNetList.Controls.Add(new LiteralControl(rm.GetString("subnet")+"&nbsp;"+i.ToString()+"&nbsp"+rm.GetString("addressrange")));
						}
						TextBox txtFirstIpTemp = new TextBox();
						txtFirstIpTemp.Text=IpAddr.intIp2dotIp(ltempIp);
						txtFirstIpTemp.ID="txtStartIp"+i.ToString();
						txtFirstIpTemp.MaxLength=16;
						txtFirstIpTemp.Columns=16;
						txtFirstIpTemp.ReadOnly=true;
						pnlNetList.Controls.Add(txtFirstIpTemp);
						pnlNetList.Controls.Add(new LiteralControl("&nbsp;-&nbsp;"));
						

						//calculate the long ip
						Int64 ltempIp1 = IpAddr.getEndIntIp(ltempIp,mask);

						ltempIp=ltempIp+subnetIp-1;

						if(ltempIp>ltempIp1)
						{
							ltempIp=ltempIp1;
						}
						if(ltempIp>endIp)
						{
							ltempIp=endIp;
						}

						TextBox txtSecondIpTemp=new TextBox();

						txtSecondIpTemp.Text=IpAddr.intIp2dotIp(ltempIp);

						txtSecondIpTemp.ID="txtEndIp"+i.ToString();
						txtSecondIpTemp.Columns=16;
						txtSecondIpTemp.MaxLength=16;
						txtSecondIpTemp.ReadOnly=true;
						pnlNetList.Controls.Add(txtSecondIpTemp);

						if(rm==null)
						{
							pnlNetList.Controls.Add (new LiteralControl("&nbsp;&nbsp;&nbsp;&nbsp;Description:"));
						}
						else
						{
							pnlNetList.Controls.Add (new LiteralControl("&nbsp;&nbsp;&nbsp;&nbsp;"+rm.GetString("description")+":"));
						}

						TextBox txtDescriptionTemp = new TextBox();
						txtDescriptionTemp.ID="txtDescription"+i.ToString();
						txtDescriptionTemp.MaxLength=49;									
						pnlNetList.Controls.Add(txtDescriptionTemp);
						pnlNetList.Controls.Add(new LiteralControl("<BR>"));

						// The next block starts one past this end, and the loop ends once that
						// start passes endIp.
						ltempIp++;				
						i++;

					} while(ltempIp<=endIp);//end do
					// i was advanced after the last row, so it is stepped back to the actual row
					// count.
					i--;

					labSubnetNumber.Text=i.ToString();	}					
				SubmitSplit.Visible=true;
			}
			else
				//method 2
			{
				// Method 2 only creates the chosen number (2–32) of empty, editable range boxes
				// for the user to fill in.
				int ChildNumber = int.Parse(ddlChildNetNumber.SelectedItem.Value);

				{
					for(int i=1;i<=ChildNumber;i++)
					{
						if(rm==null)
						{
							pnlNetList.Controls.Add(new LiteralControl("Subnet&nbsp;"+i.ToString()+"&nbsp;Address Range:"));
						}
						else
						{
							pnlNetList.Controls.Add(new LiteralControl(rm.GetString("subnet")+"&nbsp;"+i.ToString()+"&nbsp"+rm.GetString("addressrange")));
						}
						TextBox txtFirstIpTemp = new TextBox();
						txtFirstIpTemp.MaxLength=16;
						txtFirstIpTemp.Columns=16;						
						txtFirstIpTemp.ID="txtStartIp"+i.ToString();
						pnlNetList.Controls.Add(txtFirstIpTemp);
						pnlNetList.Controls.Add(new LiteralControl("&nbsp;-&nbsp;"));
						

						TextBox txtSecondIpTemp=new TextBox();
						txtSecondIpTemp.Columns=16;
						
						txtSecondIpTemp.MaxLength=16;
						txtSecondIpTemp.ID="txtEndIp"+i.ToString();
						pnlNetList.Controls.Add(txtSecondIpTemp);

						if(rm==null)
						{
							pnlNetList.Controls.Add (new LiteralControl("&nbsp;&nbsp;&nbsp;&nbsp;Description:"));
						}
						else
						{
							pnlNetList.Controls.Add (new LiteralControl("&nbsp;&nbsp;&nbsp;&nbsp;"+rm.GetString("description")+":"));
						}

						TextBox txtDescriptionTemp = new TextBox();
						txtDescriptionTemp.MaxLength=49;

						txtDescriptionTemp.ID="txtDescription"+i.ToString();
						pnlNetList.Controls.Add(txtDescriptionTemp);
						pnlNetList.Controls.Add(new LiteralControl("<BR>"));

					}//end for

					labSubnetNumber.Text=ChildNumber.ToString();						
				}

				SubmitSplit.Visible=true;
			}
			

		}
		private void btnGenForm_Click(object sender, System.EventArgs e)
		{
			GenForm();	
		}

		/// <summary>
		/// Uses its own connection and reads the row count from labSubnetNumber, which came back in
		/// view state. Rows are inserted one at a time with no transaction, so an exception stops
		/// the loop with the earlier rows already stored, and only the message is shown.
		/// </summary>
		private void SubmitSplit_ServerClick(object sender, System.EventArgs e)
		{
			string strConnAccess = "Provider=Microsoft.Jet.OLEDB.4.0;"+"Data Source="+Server.MapPath(System.Configuration.ConfigurationSettings.AppSettings ["DBFile"]);
			OleDbConnection connAccess = new OleDbConnection(strConnAccess);
			try
			{
				connAccess.Open();
				string strInsertQuery;
				OleDbCommand cmdInsert= new OleDbCommand();
				cmdInsert.Connection =connAccess; 
								
				int newSubnetNumber= int.Parse(labSubnetNumber.Text);
				// Request's indexer searches the query string case-insensitively, so this is the
				// same id value as subnetId.
				string id_subnet= Request["ID"];
				for(int i=1;i<=newSubnetNumber;i++)
				{
			
					// Method 0 marks each child as a subnet with the selected prefix; method 1
					// stores isSubnet 0 and mask 0. The posted start and end are converted to
					// integers before they are placed in the text.
					strInsertQuery="Insert into [subnet] ([pid],[startip],[endip],[isSubnet],[mask],[description]) values(?,'"
						+IpAddr.dotIp2intIp(Request.Params["txtStartIp"+i.ToString()]).ToString()+"','"+
						IpAddr.dotIp2intIp(Request.Params["txtEndIp"+i.ToString()]).ToString()+"',"+
						(lisMethod.SelectedIndex == 0?"1":"0")
						+","+
						(lisMethod.SelectedIndex == 0?ddlMask.SelectedValue:"0")
						+",?)";
					cmdInsert.CommandText=strInsertQuery;
					cmdInsert.Parameters.Clear();
					// pid and then description match the order of the two ? placeholders; a
					// missing description field is stored as an empty string.
					cmdInsert.Parameters.Add("@pid", id_subnet);
					cmdInsert.Parameters.Add("@description", Request.Params["txtDescription"+i.ToString()] == null ? "" : Request.Params["txtDescription"+i.ToString()]);
					cmdInsert.ExecuteNonQuery();
				}//end for

				tabForm.Visible=false;
				pnlSplitOver.Visible=true;
			}
			catch(Exception exc)
			{
				output.Text =exc.Message;
			}
			finally
			{
				connAccess.Close();
			}
		}

		/// <summary>
		/// Switches between the mask list and the count list. It also resets the count and hides
		/// the submit button, so the rows have to be generated again after a method change.
		/// </summary>
		private void lisMethod_SelectedIndexChanged(object sender, System.EventArgs e)
		{
						
			switch (lisMethod.SelectedIndex)
			{
				case 0: 
					labPrompt.Text=(rm==null?"Subnet Mask:":rm.GetString("mask")+":");
					ddlMask.Visible=true;
					ddlChildNetNumber.Visible=false;
					break;
				case 1: 
					labPrompt.Text=(rm==null?"Subnet Number:":rm.GetString("subnetnumber")+":");
					ddlMask.Visible=false;
					ddlChildNetNumber.Visible=true;
					break;

				default:
					break;
			}
			labSubnetNumber.Text="0";
			SubmitSplit.Visible=false;
		}

		/// <summary>
		/// Loads every subnet row into memory, deletes all descendants of subnetId (the row itself
		/// is kept), then rebinds the grid. Fill opens and closes the closed connection by itself,
		/// so the explicit Open is only for the deletes.
		/// </summary>
		private void btnDelSubnet_Click(object sender, System.EventArgs e)
		{
			OleDbDataAdapter myCommand = new OleDbDataAdapter("Select * from [subnet] order by [startip] asc",conn);
			DataSet myDS = new  DataSet();
			myCommand.Fill(myDS,"subnet");
			DataView subnetView = new DataView(myDS.Tables["subnet"]);
			conn.Open();
			try
			{
			DeleteChildSubnets(subnetId,conn,subnetView);
			}
			finally
			{
			conn.Close();
			}
			BindDataSubnetGrid();
			// This overrides the status text that BindDataSubnetGrid has just set.
			labSubnetState.Text="Subnets are deleted, please reload to update page.本网段子网划分已经删除，点击<A onclick='parent.window.location.reload()' href='#'>刷新</A>更新左边的IP子网树，或者按其它方式进行划分：";
		}

		/// <summary>
		/// Deletes depth-first, removing grandchildren before their parent. The ids are copied into
		/// an array first because the recursive call resets the shared view's RowFilter, which
		/// changes what dataview[i] returns. Deletes do not change the in-memory view, so the whole
		/// walk works from the snapshot taken at load.
		/// </summary>
		private void DeleteChildSubnets(string subnetId,OleDbConnection conn,DataView dataview)
		{
			dataview.RowFilter="[PID] = "+subnetId;
			int rowCount =dataview.Count;
			string[] id = new string[rowCount];
			for(int i=0;i<rowCount;i++)
			{
				id[i] =  dataview[i]["id"].ToString();
			}			
			for(int i =0;i<rowCount;i++)
			{
				DeleteChildSubnets(id[i] ,conn,dataview );
				OleDbCommand cmdDeleteSubnet = new OleDbCommand("Delete from subnet where id="+id[i],conn );
				cmdDeleteSubnet.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Removes the ipinfo rows between startIp and endIp (restored from the labels on this
		/// postback) and then the subnet row. On success it redirects to a confirmation page, and
		/// on error it shows the message.
		/// </summary>
		private void btnDelRootNet_Click(object sender, System.EventArgs e)
		{
			OleDbCommand cmdDeleteRootIp = new OleDbCommand("delete from ipinfo where ip>='"+startIp.ToString()
				+"' and ip<='"+endIp.ToString()+"'",conn );
			OleDbCommand cmdDeleteRootSubnet = new OleDbCommand("delete from subnet where id=?",conn );
			cmdDeleteRootSubnet.Parameters.Add("@id", subnetId);
			try
			{
				conn.Open();
				cmdDeleteRootIp.ExecuteNonQuery();
				cmdDeleteRootSubnet.ExecuteNonQuery();
				Response.Redirect("subnet_edit_delover.htm");
			}
			catch(Exception exc)
			{
				output.Text = exc.Message;
			}
			finally
			{
				conn.Close();
			}

		}
}
}
