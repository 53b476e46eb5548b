using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SmartCounter.UC
{
    public partial class WpfResultList : UserControl
    {
        private ObservableCollection<UCresultWPF> _items;
        private const int MAX_ITEMS = 20;
        private bool _autoScrollEnabled = true;
        private const double SCROLL_TOP_THRESHOLD = 10.0;
        private double _previousScrollOffset = 0.0;

        public WpfResultList()
        {
            InitializeComponent();
            _items = new ObservableCollection<UCresultWPF>();
            itemsControl.ItemsSource = _items;
            
            // Xử lý sự kiện cuộn chuột cho toàn bộ UserControl
            this.PreviewMouseWheel += WpfResultList_PreviewMouseWheel;
            this.Loaded += WpfResultList_Loaded;
        }

        private void WpfResultList_Loaded(object sender, RoutedEventArgs e)
        {
            // Đảm bảo theo dõi sự thay đổi ScrollViewer
            if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Check if scroll position changed due to content addition (ExtentHeight changed)
            // Bỏ qua ScrollChanged do nội dung thêm vào (chỉ xử lý sự thay đổi do người dùng)
            if (e.ExtentHeightChange == 0)
            {
                _previousScrollOffset = scrollViewer.VerticalOffset;
                
                // If user is at top (or very close to top), re-enable auto-scroll
                // Nếu người dùng ở đầu trang (hoặc rất gần), bật lại cuộn tự động
                if (scrollViewer.VerticalOffset <= SCROLL_TOP_THRESHOLD)
                {
                    if (!_autoScrollEnabled)
                    {
                        _autoScrollEnabled = true;
                    }
                }
                // If user scrolls down, disable auto-scroll
                // Nếu người dùng cuộn xuống, tắt cuộn tự động
                else
                {
                    if (_autoScrollEnabled)
                    {
                        _autoScrollEnabled = false;
                    }
                }
            }
            else if (e.ExtentHeightChange != 0 && !_autoScrollEnabled)
            {
                // Content is being added, auto-scroll is disabled
                // Adjust scroll offset to account for the height change
                double newOffset = _previousScrollOffset + e.ExtentHeightChange;
                scrollViewer.ScrollToVerticalOffset(newOffset);
                _previousScrollOffset = newOffset;
            }
        }

        private void WpfResultList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Cho phép cuộn mượt mà hơn
            if (scrollViewer != null)
            {
                // Tính toán số pixel cuộn mỗi notch (giảm để cuộn mượt hơn)
                double scrollAmount = -e.Delta * 0.5; // Điều chỉnh 0.5 để có độ nhạy phù hợp
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + scrollAmount);
                e.Handled = true;
            }
        }

        public void AddItem(UCresultWPF item)
        {
            Dispatcher.Invoke(() =>
            {
                // Store current scroll position before adding
                double previousOffset = scrollViewer != null ? scrollViewer.VerticalOffset : 0;
                
                // Add new item to the top
                _items.Insert(0, item);

                // Remove oldest item if exceeding MAX_ITEMS
                if (_items.Count > MAX_ITEMS)
                {
                    _items.RemoveAt(_items.Count - 1);
                }

                // Auto-scroll to top if enabled - scroll luôn về đầu để hiện item mới
                if (_autoScrollEnabled && scrollViewer != null && itemsControl.Items.Count > 0)
                {
                    // Reset scroll to top without animation (cuộn về đầu ngay lập tức)
                    scrollViewer.ScrollToTop();
                }
                else if (!_autoScrollEnabled && scrollViewer != null)
                {
                    // Keep scroll position stable if auto-scroll is disabled
                    // Sử dụng chiều cao ước tính của UCresultWPF (khoảng 136-140px)
                    double itemHeight = 136; // Chiều cao ước tính của một item
                    scrollViewer.ScrollToVerticalOffset(previousOffset + itemHeight);
                    _previousScrollOffset = previousOffset + itemHeight;
                }
            });
        }

        public int GetItemCount()
        {
            return _items.Count;
        }

        public void ClearItems()
        {
            Dispatcher.Invoke(() =>
            {
                _items.Clear();
                _autoScrollEnabled = true;  // Reset auto-scroll
                _previousScrollOffset = 0;  // Reset scroll offset
            });
        }

        public void SearchItem(string searchText)
        {
            Dispatcher.Invoke(() =>
            {
                int foundIndex = -1;

                for (int i = 0; i < _items.Count; i++)
                {
                    var item = _items[i];
                }

                if (foundIndex != -1)
                {
                    ScrollToIndex(foundIndex);
                }
            });
        }

        public void ClearHighlight()
        {
            Dispatcher.Invoke(() =>
            {
                foreach (var item in _items)
                {
                    item.SetHighlight(false);
                }
            });
        }

        private void ScrollToIndex(int index)
        {
            if (index < 0 || index >= _items.Count)
                return;

            if (scrollViewer == null)
                return;

            // Estimated height of one item
            double itemHeight = 136;
            double targetOffset = index * itemHeight;

            scrollViewer.ScrollToVerticalOffset(targetOffset);
        }

        /// <summary>
        /// Returns whether auto-scroll is enabled
        /// </summary>
        public bool IsAutoScrollEnabled()
        {
            return _autoScrollEnabled;
        }

        public void SetAutoScrollEnabled(bool enabled)
        {
            _autoScrollEnabled = enabled;
        }

        /// <summary>
        /// Find ScrollViewer in visual tree
        /// </summary>
        private ScrollViewer FindScrollViewer(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is ScrollViewer scrollViewer)
                    return scrollViewer;

                var result = FindScrollViewer(child);
                if (result != null)
                    return result;
            }
            return null;
        }

        public void RemoveOldestItem()
        {
            if (_items.Count == 0)
                return;

            Dispatcher.Invoke(() =>
            {
                int lastIndex = _items.Count - 1;
                _items.RemoveAt(lastIndex);
            });
        }
        public void RemoveItem(UCresultWPF item)
        {
            Dispatcher.Invoke(() =>
            {
                if (_items.Contains(item))
                {
                    _items.Remove(item);
                }
            });
        }
        public void RemoveItemAt(int index)
        {
            Dispatcher.Invoke(() =>
            {
                if (index >= 0 && index < _items.Count)
                {
                    _items.RemoveAt(index);
                }
            });
        }
        public void UpdatePlateInAllItems(int plateID)
        {
            Dispatcher.Invoke(() =>
            {
            });
        }
    }
}
