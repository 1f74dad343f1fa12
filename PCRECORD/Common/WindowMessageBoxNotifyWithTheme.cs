/*
 * Shows themed notification cards in the main window's StackPanel_MessageBoxNotify panel.
 * ShowMessageBoxNotify packs its arguments into a MessageParam and, since queueing is on, enqueues
 * it and calls ProcessNextMessage. ProcessNextMessage shows at most one queued card at a time and
 * passes CreateMessageBoxNotify a callback that clears _isDisplayingMessage and pulls the next
 * message. A card is removed either by one of its three buttons or by a countdown of about 2.5
 * seconds on a background task. The constructor must run first, because every card looks up icon
 * geometries that the constructor loads into GeometryItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using HandyControl.Controls;
using HandyControl.Data;
using System.Windows.Threading;
using System.Threading.Tasks;
using PCRECORD.Common;
using HandyControl.Tools;

namespace PCRECORD.Common
{
    /// <summary>
    /// 带主题主界面的消息通知功能
    /// </summary>
    public class WindowMessageBoxNotifyWithTheme
    {
        /// <summary>
        /// Hosts the notification panel and supplies theme values (WindowTheme0 and the corner
        /// radii) through mainWindowViewModel.
        /// </summary>
        private readonly MainWindow _mainWindow;
        /// <summary>
        /// It is readonly and set to true here, so ShowMessageBoxNotify always takes the queue
        /// branch unless this initializer changes.
        /// </summary>
        private readonly bool _useMessageQueue = true;  // 控制是否使用队列显示消息
        /// <summary>
        /// Pending messages in first-in, first-out order. Enqueue and Dequeue happen only inside
        /// _queueLock.
        /// </summary>
        private readonly Queue<MessageParam> _messageQueue = new Queue<MessageParam>();
        /// <summary>
        /// True from the moment a message is dequeued until its card's close callback runs. This
        /// keeps queued cards to one on screen at a time.
        /// </summary>
        private bool _isDisplayingMessage = false;
        private readonly object _queueLock = new object();
        /// <summary>
        /// Geometry keys in this set get Line = true in their GeometryItemModel. CheckedGeometry is
        /// the only entry.
        /// </summary>
        private readonly HashSet<string> _lineSet = new HashSet<string>
        {
            "CheckedGeometry",
        };
        //自动获取自绘形状Geometry资源
        private Dictionary<string, GeometryItemModel> GeometryItems = new Dictionary<string, GeometryItemModel>();
        /// <summary>
        /// Application.Current resources must already be loaded, because GenerateGeometries reads
        /// MergedDictionaries[1] during construction.
        /// </summary>
        public WindowMessageBoxNotifyWithTheme(MainWindow mainWindow)
        {
            _mainWindow = mainWindow;
            // The geometries must be filled before any message is shown. CreateMessageBoxNotify
            // indexes GeometryItems directly by key, and a missing key throws
            // KeyNotFoundException.
            GenerateGeometries();
        }

        /// <summary>
        /// 在主窗口中显示消息盒子
        /// </summary>
        /// <param name="IconID">图标ID(0:信息,1:警告,2:错误,3:成功,4:询问)</param>
        /// <param name="TextBlock_Msg">消息内容</param>
        /// <param name="IsAutoClose">是否自动关闭消息盒子</param>
        /// <param name="Button_Confirm_IsVisibility">确认按钮是否可见</param>
        /// <param name="Button_Control_IsVisibility">控制按钮是否可见</param>
        /// <param name="Description">描述</param>
        /// <param name="IsRecordLog">是否记录日志</param>
        /// <param name="Button_Confirm_IsEnable">确认按钮是否可用</param>
        /// <param name="Button_Control_IsEnable">控制按钮是否可用</param>
        public void ShowMessageBoxNotify(
            int IconID = 0,
            string TextBlock_Msg = "",
            bool IsAutoClose = true,
            System.Windows.Visibility Button_Confirm_IsVisibility = System.Windows.Visibility.Visible,
            System.Windows.Visibility Button_Control_IsVisibility = System.Windows.Visibility.Visible,
            string Button_Confirm_Content = "确认",
            string Button_Control_Content = "关闭",
            bool Button_Confirm_IsEnable = true,
            bool Button_Control_IsEnable = true,
            string Description = "",
            bool IsRecordLog = true
        )
        {
            // Snapshots every argument, so a message that waits in the queue keeps its own values
            // until it is shown.
            var messageParam = new MessageParam
            {
                IconID = IconID,
                TextBlock_Msg = TextBlock_Msg,
                IsAutoClose = IsAutoClose,
                Button_Confirm_IsVisibility = Button_Confirm_IsVisibility,
                Button_Control_IsVisibility = Button_Control_IsVisibility,
                Button_Confirm_Content = Button_Confirm_Content,
                Button_Control_Content = Button_Control_Content,
                Button_Confirm_IsEnable = Button_Confirm_IsEnable,
                Button_Control_IsEnable = Button_Control_IsEnable,
                Description = Description,
                IsRecordLog = IsRecordLog
            };
            if (_useMessageQueue)
            {
                // The lock covers only the enqueue, so callers on other threads can add messages
                // while a card is showing.
                lock (_queueLock)
                {
                    // 将消息添加到队列中
                    _messageQueue.Enqueue(messageParam);
                }
                // If a card is already showing, this returns at once. The new message then waits
                // until the current card's close callback drains it.
                ProcessNextMessage();
            }
            else
            {
                // Passing no callback means closing this card never continues the queue.
                CreateMessageBoxNotify(messageParam, null);
            }

        }

        /// <summary>
        /// 处理队列中的下一个消息
        /// </summary>
        private void ProcessNextMessage()
        {
            // A card is still open. Its close callback will call this method again, so returning
            // here loses nothing.
            if (_isDisplayingMessage)
            {
                return; // 如果当前正在显示消息,则返回
            }

            MessageParam nextMessage;
            // The check for an empty queue and the Dequeue sit under one lock so that no other
            // enqueue can slip in between them.
            lock (_queueLock)
            {
                if (_messageQueue.Count == 0)
                {
                    return; // 队列为空,则返回
                }

                // 从队列中取出下一个消息
                nextMessage = _messageQueue.Dequeue();
            }

            // Set before the card is built, so any call to ShowMessageBoxNotify in the meantime
            // only enqueues.
            _isDisplayingMessage = true;

            // 显示消息盒子
            CreateMessageBoxNotify(nextMessage, () =>
            {
                // 消息关闭后,处理下一条消息
                _isDisplayingMessage = false;
                // Recursing here shows the next queued message. The recursion stops when the queue
                // is empty, leaving _isDisplayingMessage false for the next caller.
                ProcessNextMessage();
            });
        }

        /// <summary>
        /// Builds one 250×150 notice and adds it to the main window's notification stack. When
        /// onMessageClosed is given, it runs once after the notice is removed, whether a button or
        /// the countdown removed it.
        /// </summary>
        private void CreateMessageBoxNotify(MessageParam param, Action onMessageClosed)
        {

            //创建标题栏
            var Button_Icon0 = new Button
            {
                Visibility = System.Windows.Visibility.Collapsed,
                Name = "Button_Icon0"
            };
            // This is a default only: the switch on IconID replaces the geometry for IDs 0 to 4.
            // The button is collapsed, so the title-bar icon is not displayed.
            IconElement.SetGeometry(Button_Icon0,
                                        GeometryItems["InfoGeometry"].Data);
            IconElement.SetWidth(Button_Icon0, 18);
            IconElement.SetHeight(Button_Icon0, 18);
            Button_Icon0.Padding = new System.Windows.Thickness(0, 0, 0, 0);
            Button_Icon0.Background = System.Windows.Media.Brushes.Transparent;
            Button_Icon0.BorderBrush = System.Windows.Media.Brushes.Transparent;
            Button_Icon0.Foreground = System.Windows.Media.Brushes.White;

            // The default title. The switch below overwrites it for IconID 0 to 4.
            var TextBlock_Title0 = new TextBlock
            {
                Name = "TextBlock_Title0",
                Text = "信息",
                Margin = new System.Windows.Thickness(0, 0, 0, 0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Background = System.Windows.Media.Brushes.Transparent,
                Foreground = System.Windows.Media.Brushes.White
            };
            var StackPanel0 = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Margin = new System.Windows.Thickness(8, 0, 0, 0)
            };
            StackPanel0.Children.Add(Button_Icon0);
            StackPanel0.Children.Add(TextBlock_Title0);

            // Row 0 is the 30-pixel header. The header area shows the theme colour of Border_Main
            // behind it.
            StackPanel0.SetValue(Grid.RowProperty, 0);

            var Button_Close = new Button
            {
                Width = 40,
                Height = 30,
                ToolTip = "关闭",
                BorderBrush = System.Windows.Media.Brushes.Transparent,
                Background = System.Windows.Media.Brushes.Transparent,
                Foreground = System.Windows.Media.Brushes.White,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                Name = "Button_Close"
            };
            // Tag is set to the card's TransitioningContentControl after the card exists. The
            // handler reads the card from Tag to know which element to remove from the panel.
            Button_Close.Click += (object sender, System.Windows.RoutedEventArgs e) =>
            {
                TransitioningContentControl oldValue = (TransitioningContentControl)((Button)sender).Tag;
                _mainWindow.StackPanel_MessageBoxNotify.Children.Remove(oldValue);
                onMessageClosed?.Invoke(); // 无论是通过新消息来手动关闭还是通过自动关闭都会触发
            };
            // Needs a "CloseGeometry" key in merged dictionary 1, or the lookup throws.
            IconElement.SetGeometry(Button_Close,
                                        GeometryItems["CloseGeometry"].Data);
            IconElement.SetWidth(Button_Close, 12);
            IconElement.SetHeight(Button_Close, 12);
            // Corner radius comes from the view model, so the close button's shape follows the
            // theme.
            BorderElement.SetCornerRadius(Button_Close, _mainWindow.mainWindowViewModel.SystemFrameworkElementCornerRadiusCloseButton);
            Button_Close.SetValue(Grid.RowProperty, 0);

            // A white backdrop spanning rows 1 and 2, behind both the message area and the button
            // row. Its 1-pixel side margins let the theme background show as a thin frame.
            var Border0 = new Border
            {
                Margin = new System.Windows.Thickness(1, 0, 1, 0),
                Background = System.Windows.Media.Brushes.White,
                CornerRadius = new System.Windows.CornerRadius(0, 0, 0, 0)
            };
            Border0.SetValue(Grid.RowProperty, 1);
            Border0.SetValue(Grid.RowSpanProperty, 2);

            // Two columns: 60 pixels for the large icon and the remaining width for the message
            // text.
            var gridTemp = new Grid();
            var colDef0 = new ColumnDefinition { Width = new System.Windows.GridLength(60) };
            gridTemp.ColumnDefinitions.Add(colDef0);
            var colDef1 = new ColumnDefinition { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) };
            gridTemp.ColumnDefinitions.Add(colDef1);

            // The large icon. Its geometry is assigned only in the switch, so an IconID outside 0
            // to 4 leaves it without an icon.
            var Button0 = new Button
            {
                Width = 40,
                Height = 40,
                Margin = new System.Windows.Thickness(0),
                BorderBrush = System.Windows.Media.Brushes.Transparent,
                Background = System.Windows.Media.Brushes.Transparent,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Padding = new System.Windows.Thickness(0),
            }; Button0.SetValue(Grid.ColumnProperty, 0);

            // Text wraps within the star column. The 10-pixel right margin keeps it off the card
            // edge.
            var TextBlock_0 = new TextBlock
            {
                Margin = new System.Windows.Thickness(0, 0, 10, 0),
                Name = "TextBlock_0",
                TextWrapping = System.Windows.TextWrapping.Wrap,
            }; TextBlock_0.SetValue(Grid.ColumnProperty, 1);

            TextBlock_0.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            TextBlock_0.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            gridTemp.Children.Add(Button0);
            gridTemp.Children.Add(TextBlock_0);

            // Row 1 is the star row, which takes the height left over after the fixed rows.
            gridTemp.SetValue(Grid.RowProperty, 1);

            var StackPanel1 = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Margin = new System.Windows.Thickness(0,0,0,0)
            };

            // Has the same close behaviour as Button_Close: it removes the card and runs the
            // callback.
            var Button_Confirm = new Button();
            Button_Confirm.Click += (object sender, System.Windows.RoutedEventArgs e) =>
            {
                TransitioningContentControl oldValue = (TransitioningContentControl)((Button)sender).Tag;
                _mainWindow.StackPanel_MessageBoxNotify.Children.Remove(oldValue);
                onMessageClosed?.Invoke(); // 无论是通过新消息来手动关闭还是通过自动关闭都会触发
            };
            Button_Confirm.Name = "Button_Confirm";
            Button_Confirm.Height = 30;
            // A placeholder. The caption is replaced by param.Button_Confirm_Content further down.
            Button_Confirm.Content = "确认";
            Button_Confirm.MinWidth = 100;
            Button_Confirm.Margin = new System.Windows.Thickness(0, 0, 20, 0);
            Button_Confirm.Background = System.Windows.Media.Brushes.Transparent;
            Button_Confirm.BorderBrush = System.Windows.Media.Brushes.Transparent;
            Button_Confirm.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#5D8EDB");

            // Also closes the card. Both buttons close, and they differ only in caption and
            // colour.
            var Button_Control = new Button();
            Button_Control.Click += (object sender, System.Windows.RoutedEventArgs e) =>
            {
                TransitioningContentControl oldValue = (TransitioningContentControl)((Button)sender).Tag;
                _mainWindow.StackPanel_MessageBoxNotify.Children.Remove(oldValue);
                onMessageClosed?.Invoke(); // 无论是通过新消息来手动关闭还是通过自动关闭都会触发
            };
            Button_Control.Name = "Button_Control";
            Button_Control.Height = 30;
            Button_Control.Content = "关闭";
            Button_Control.MinWidth = 100;
            Button_Control.Margin = new System.Windows.Thickness(0, 0, 0, 0);
            Button_Control.Background = System.Windows.Media.Brushes.Transparent;
            Button_Control.BorderBrush = System.Windows.Media.Brushes.Transparent;
            Button_Control.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#E9AF20");

            // Shows the auto-close countdown. The starting Value of 50 is overwritten by the first
            // countdown tick with 98.
            CircleProgressBar circleProgressBar = new CircleProgressBar()
            {
                Name = "CircleProgressBar_0",
                Width = 20,
                Height = 20,
                ShowText = false,
                ArcThickness = 2,
                Value = 50,
                Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#E9AF20")
            };

            StackPanel1.Children.Add(Button_Confirm);
            StackPanel1.Children.Add(Button_Control);
            StackPanel1.Children.Add(circleProgressBar);


            // Row 2 plus the 10-pixel row 3, so the buttons get 40 pixels of height in total.
            StackPanel1.SetValue(Grid.RowProperty, 2);
            StackPanel1.SetValue(Grid.RowSpanProperty, 2);

            // Fills row 3 as the bottom edge. It has a theme-coloured border on the left, right
            // and bottom sides and takes the bottom corner radius from the view model.
            var Border1 = new Border
            {
                Background = System.Windows.Media.Brushes.White,
                BorderBrush = _mainWindow.mainWindowViewModel.WindowTheme0,
                BorderThickness = new System.Windows.Thickness(1, 0, 1, 1),
                CornerRadius = _mainWindow.mainWindowViewModel.SystemFrameworkElementCornerRadiusWindowMessageBoxNotifyWithThemeBottom
            };
            Border1.SetValue(Grid.RowProperty, 3);

            var StackGrid0 = new Grid
            {
                ShowGridLines = false
            };
            // Rows are 30, star, 30 and 10 pixels. In the 150-pixel card, the star row gets 80
            // pixels.
            StackGrid0.RowDefinitions.Add(new RowDefinition { Height = new System.Windows.GridLength(30) });
            StackGrid0.RowDefinitions.Add(new RowDefinition { Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });
            StackGrid0.RowDefinitions.Add(new RowDefinition { Height = new System.Windows.GridLength(30) });
            StackGrid0.RowDefinitions.Add(new RowDefinition { Height = new System.Windows.GridLength(10) });
            // Children added later are drawn above earlier ones. Border0 and Border1 are therefore
            // added before the content they sit behind.
            StackGrid0.Children.Add(StackPanel0);
            StackGrid0.Children.Add(Button_Close);
            StackGrid0.Children.Add(Border0);
            StackGrid0.Children.Add(gridTemp);
            StackGrid0.Children.Add(Border1);
            StackGrid0.Children.Add(StackPanel1);

            // The theme background shows in the header row. Its corner radius rounds the top of
            // the card.
            var Border0_Main = new Border
            {
                Child = StackGrid0,
                Name = "Border_Main",
                Background = _mainWindow.mainWindowViewModel.WindowTheme0,
                BorderThickness = new System.Windows.Thickness(0, 0, 0, 0),
                Margin = new System.Windows.Thickness(0),
                CornerRadius = _mainWindow.mainWindowViewModel.SystemFrameworkElementCornerRadiusWindowMessageBoxNotifyWithThemeTop
            };

            // 完成消息框设计

            var transitioningContentControl = new TransitioningContentControl()
            {
                Width = 250,
                Height = 150,
                Content = Border0_Main,
                TransitionMode = TransitionMode.Right2LeftWithFade,
            };
            // All three buttons point at the same card. The click handlers rely on Tag to find the
            // element to remove.
            Button_Close.Tag = transitioningContentControl;
            Button_Confirm.Tag = transitioningContentControl;
            Button_Control.Tag = transitioningContentControl;

            // For an IconID outside 0 to 4, no case matches. The title stays "信息", the header
            // keeps the Info geometry, and the large icon stays empty.
            switch (param.IconID)
            {
                case 0:
                    IconElement.SetGeometry(Button_Icon0, GeometryItems["InfoGeometry"].Data);
                    IconElement.SetGeometry(Button0, GeometryItems["InfoGeometry"].Data);
                    Button0.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#00BCD4");
                    TextBlock_Title0.Text = "信息";
                    break;
                case 1:
                    IconElement.SetGeometry(Button_Icon0, GeometryItems["WarningGeometry"].Data);
                    IconElement.SetGeometry(Button0, GeometryItems["WarningGeometry"].Data);
                    // The warning icon is enlarged to 38 by 38 inside the 40 by 40 button. The
                    // other icons keep the library's default size.
                    IconElement.SetWidth(Button0, 38);
                    IconElement.SetHeight(Button0, 38);
                    Button0.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#E9AF20");
                    TextBlock_Title0.Text = "警告";
                    break;
                case 2:
                    IconElement.SetGeometry(Button_Icon0, GeometryItems["ErrorGeometry"].Data);
                    IconElement.SetGeometry(Button0, GeometryItems["ErrorGeometry"].Data);
                    Button0.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#DB3340");
                    TextBlock_Title0.Text = "错误";
                    break;
                case 3:
                    IconElement.SetGeometry(Button_Icon0, GeometryItems["SuccessGeometry"].Data);
                    IconElement.SetGeometry(Button0, GeometryItems["SuccessGeometry"].Data);
                    Button0.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#2DB84D");
                    TextBlock_Title0.Text = "成功";
                    break;
                case 4:
                    IconElement.SetGeometry(Button_Icon0, GeometryItems["AskGeometry"].Data);
                    IconElement.SetGeometry(Button0, GeometryItems["AskGeometry"].Data);
                    Button0.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#E9AF20");
                    TextBlock_Title0.Text = "询问";
                    break;
            }

            // The message is followed by a blank line and the local time at creation. For example,
            // "Saved" becomes "Saved", an empty line, then the time.
            TextBlock_0.Text = string.Format("{0}\n\n{1}", param.TextBlock_Msg, DateTime.Now);

            // The countdown ring is visible only when the card will close itself.
            circleProgressBar.Visibility = param.IsAutoClose ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            Button_Confirm.Visibility = param.Button_Confirm_IsVisibility;
            Button_Control.Visibility = param.Button_Control_IsVisibility;

            Button_Confirm.Content = param.Button_Confirm_Content;
            Button_Control.Content = param.Button_Control_Content;

            Button_Confirm.IsEnabled = param.Button_Confirm_IsEnable;
            Button_Control.IsEnabled = param.Button_Control_IsEnable;

            //设置消息盒子布局
            if (_mainWindow.StackPanel_MessageBoxNotify.Children.Count > 0)
            {
                // Only a card joining a non-empty panel gets the 10-pixel top gap, so the first
                // card sits flush at the top.
                transitioningContentControl.Margin = new System.Windows.Thickness(0, 10, 0, 0);
            }

            //消息盒子布置在通知画布中
            _mainWindow.StackPanel_MessageBoxNotify.Children.Add(transitioningContentControl);

            if (param.IsAutoClose)
            {
                // The countdown runs on a thread-pool thread. Every touch of the UI goes through
                // the application Dispatcher.
                Task.Run(() =>  //在最后必须调用Invoke方法把参数回调给主线程
                {
                    // Counts down from 100 by 2 every 50 ms. That is 50 ticks, about 2500 ms in
                    // total, and the ring shows 98, 96, … down to 0.
                    double count = 100d;//总耗时约2500ms，刷新50次，一次50ms
                    while (count > 0)
                    {
                        System.Threading.Thread.Sleep(50);
                        count -= 2;

                        try
                        {
                            // Invoke blocks this worker until the UI thread has applied the value.
                            // Any exception from the call is swallowed, and the loop keeps
                            // counting.
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                circleProgressBar.Value = count;
                            }));
                        }
                        catch
                        {

                        }
                    }
                    // Removal and the close callback must run on the UI thread after the countdown
                    // ends, and only for a notice that no button has closed already.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (_mainWindow.StackPanel_MessageBoxNotify.Children.Contains(transitioningContentControl))
                        {
                            _mainWindow.StackPanel_MessageBoxNotify.Children.Remove(transitioningContentControl);
                            onMessageClosed?.Invoke();
                        }
                    }));
                });
            }
        }


        /// <summary>
        /// 自动提取Geometry自绘形状资源
        /// </summary>
        private void GenerateGeometries()
        {
            // Reads only the second merged dictionary. Its string keys are taken in alphabetical
            // order, and keys of other types are ignored.
            foreach (string item in System.Windows.Application.Current.Resources.MergedDictionaries[1].Keys.OfType<string>().OrderBy(item => item))
            {
                // Only keys ending in "Geometry" are kept, such as InfoGeometry or CloseGeometry.
                if (!item.EndsWith("Geometry"))
                {
                    continue;
                }
                // Add throws on a duplicate key. Each key is unique within the source dictionary,
                // so this is reached once per key.
                GeometryItems.Add(item, new GeometryItemModel
                {
                    Key = item,
                    Data = ResourceHelper.GetResource<Geometry>(item),
                    Line = _lineSet.Contains(item)
                });
            }
        }
        /// <summary>
        /// Holds one queued message's settings, taken unchanged from ShowMessageBoxNotify's
        /// arguments.
        /// </summary>
        private class MessageParam
        {
            public int IconID { get; set; }
            public string TextBlock_Msg { get; set; }
            public bool IsAutoClose { get; set; }
            public System.Windows.Visibility Button_Confirm_IsVisibility { get; set; }
            public System.Windows.Visibility Button_Control_IsVisibility { get; set; }
            public string Button_Confirm_Content { get; set; }
            public string Button_Control_Content { get; set; }
            public bool Button_Confirm_IsEnable { get; set; }
            public bool Button_Control_IsEnable { get; set; }
            public string Description { get; set; }
            public bool IsRecordLog { get; set; }
        }
        /// <summary>
        /// One loaded geometry resource. CreateMessageBoxNotify reads only Data; Key repeats the
        /// dictionary key, and Line comes from _lineSet.
        /// </summary>
        public class GeometryItemModel
        {
            public string Key;
            public Geometry Data;
            public bool Line;
        }
    }
}
